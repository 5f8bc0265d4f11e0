// Stand-in for the Rhino host's RhinoCommon assembly, which is not rebuilt here: only the
// Closing event that RhinoUtils subscribes to. Nothing raises it.
using System;

namespace Rhino
{
    public static class RhinoApp
    {
        public static event EventHandler Closing;
    }
}
