/*
 * Event data holding the previous and new network status as strings.
 */
using System;
namespace Bravatec.Xamarin.Shell
{
	public class NetworkStatusChangeEventArgs : EventArgs
	{
		public string OldStatus { get; set; }
		public string NewStatus { get; set; }
	}

}
