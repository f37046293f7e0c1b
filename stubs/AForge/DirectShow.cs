// Stands in for AForge.Video.DirectShow (camera access): the camera is a device and this machine has none,
// so the list of video input devices is always empty.
using System.Collections.Generic;

namespace AForge.Video.DirectShow
{
    public enum FilterCategory
    {
        VideoInputDevice
    }

    public class FilterInfo
    {
        public string MonikerString { get; }

        public FilterInfo(string monikerString)
        {
            MonikerString = monikerString;
        }
    }

    public class FilterInfoCollection
    {
        private readonly List<FilterInfo> devices = new List<FilterInfo>();

        public FilterInfoCollection(FilterCategory category)
        {
        }

        public int Count => devices.Count;

        public FilterInfo this[int index] => devices[index];
    }

    public class VideoCaptureDevice
    {
        public VideoCaptureDevice(string deviceMoniker)
        {
        }
    }
}
