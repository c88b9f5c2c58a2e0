// Stand-in for Accord.Video.DirectShow's device enumeration, which no package registry here
// serves. Written from the callers in this repository: it lists one simulated video input.
namespace Accord.Video.DirectShow
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// DirectShow filter categories.
    /// </summary>
    public static class FilterCategory
    {
        /// <summary>
        /// CLSID_VideoInputDeviceCategory.
        /// </summary>
        public static readonly Guid VideoInputDevice = new Guid(0x860BB310, 0x5D01, 0x11D0, 0xBD, 0x3B, 0x00, 0xA0, 0xC9, 0x11, 0xCE, 0x86);
    }

    /// <summary>
    /// One device of a category: its display name and the moniker string that opens it.
    /// </summary>
    public class FilterInfo
    {
        internal FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }

        public string Name { get; private set; }

        public string MonikerString { get; private set; }
    }

    /// <summary>
    /// The devices of one category. The video input category holds the one simulated camera
    /// video input that VideoCaptureDevice serves; other categories are empty.
    /// </summary>
    public class FilterInfoCollection
    {
        private readonly List<FilterInfo> filters = new List<FilterInfo>();

        public FilterInfoCollection(Guid category)
        {
            if (category == FilterCategory.VideoInputDevice)
            {
                filters.Add(new FilterInfo("Simulated Camera Video", @"@device:sim:video-input-0"));
            }
        }

        public int Count
        {
            get { return filters.Count; }
        }

        public FilterInfo this[int index]
        {
            get { return filters[index]; }
        }
    }
}
