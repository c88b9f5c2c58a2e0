// Stand-in for Accord.Video (the Accord.NET video framework), which no package registry here
// serves. Written from the callers in this repository: only the members they use.
namespace Accord.Video
{
    using System;
    using System.Drawing;

    /// <summary>
    /// Handler of a video source's NewFrame event.
    /// </summary>
    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs e);

    /// <summary>
    /// Carries one frame. The bitmap belongs to the video source and is disposed once the
    /// handlers return, so a handler that keeps it must clone it.
    /// </summary>
    public class NewFrameEventArgs : EventArgs
    {
        internal NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }

        public Bitmap Frame { get; private set; }
    }
}
