/*
 * Defers a software update until Rhino closes: TriggerUpdater stores the latest state and
 * subscribes once to the closing event, whose handler passes that state to the updater.
 */
using System;
using PluginUtils.SoftwareUpdating;
using Rhino;

namespace RhinoUtils
{
	public class Events
	{

		private static bool _triggerUpdater;

		private static SoftwareState _softwareStateToUpdate;

		public static void TriggerUpdater(SoftwareState softwareState)
		{
			_softwareStateToUpdate = softwareState;

			// The flag attaches the handler only once, so later calls just replace the stored
			// state and the updater runs a single time.
			if (!_triggerUpdater)
			{
				_triggerUpdater = true;
				
				RhinoApp.Closing += RhinoApp_Closing;
			}
		}

		private static void RhinoApp_Closing(object sender, EventArgs e)
		{
			SoftwareUpdate.CallUpdater(_softwareStateToUpdate);
		}
	}
}
