/*
 * Text request contract made of an input string and a MaxLength that may be null.
 */
namespace Bravatec.Core.Interfaces.Api.ArtificialIntelligence {
	public interface ITextRequest {
		string Input { get; set; }
		int? MaxLength { get; set; }
	}
}
