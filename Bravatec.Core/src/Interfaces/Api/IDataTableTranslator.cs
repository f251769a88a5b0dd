/*
 * Contract for turning a DataTable into a value of the type T.
 */
using System.Data;

namespace Bravatec.Core.Interfaces.Api {
	public interface IDataTableTranslator<T> {
		T Translate(DataTable table);
	}
}
