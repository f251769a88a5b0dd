/*
 * Permission grants named by short codes; the values skip 7 and 9 and end at 11.
 */
namespace Bravatec.Core.Models.Api.User.Permission {
	public enum Grant {
		AVIA = 1,
		ADMN = 2,
		OWNR = 3,
		CONT = 4,
		MODE = 5,
		VSBL = 6,
		OVSR = 8,
		VWR = 10,
		SHR = 11
	}
}
