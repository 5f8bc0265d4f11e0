/*
 * Checks that calling Events.TriggerUpdater twice leaves one handler on RhinoApp.Closing, read by
 * reflection because a field-like event keeps its delegate in a private field of the same name.
 */
using System;
using System.Reflection;
using PluginUtils.SoftwareUpdating;
using Rhino;
using RhinoUtils;
using Xunit;

namespace Security.Tests
{
    public class RhinoUtilsTests
    {
        [Fact]
        public void TriggerUpdaterSubscribesOnce()
        {
            Events.TriggerUpdater(new SoftwareState(Software.Rhino, 1, ""));
            Events.TriggerUpdater(new SoftwareState(Software.Rhino, 2, ""));

            var closing = (Delegate)typeof(RhinoApp).GetField("Closing", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.Single(closing.GetInvocationList());
        }
    }
}
