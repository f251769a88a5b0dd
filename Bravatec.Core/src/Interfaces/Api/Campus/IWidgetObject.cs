/*
 * Widget layout contract made of an id, grid column and row positions with their spans, all stored
 * as short, and a list of per-platform configurations.
 */
using System.Collections.Generic;


namespace Bravatec.Core.Interfaces.Api.Campus {
	public interface IWidgetObject {
		long Id { get; set; }

		short Column_Index { get; set; }

		short Colspan { get; set; }

		short Row_Index { get; set; }
		
		short Rowspan { get; set; }

		List<IWidgetPlatformConfigurationObject> Platforms { get; set; }
	}
}
