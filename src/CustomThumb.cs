/*
 * A Thumb that holds touch capture on one touch device at a time. A new touch releases the
 * previous device and captures the new one, lifting the finger releases it, and a lost capture is
 * taken back while a device is still tracked.
 */
using System.Windows;
using System.Windows.Input;

namespace TouchBasedUI
{
    public class CustomThumb:System.Windows.Controls.Primitives.Thumb
    {
        TouchDevice currentDevice;

        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            ReleaseCurrentDevice();
            CaptureCurrentDevice(e);
        }

        protected override void OnPreviewTouchUp(TouchEventArgs e)
        {
            ReleaseCurrentDevice();
        }

        protected override void OnLostTouchCapture(TouchEventArgs e)
        {
            if (currentDevice != null)
            {
                CaptureCurrentDevice(e);
            }
        }

        /// <summary>
        /// The field is cleared before releasing, so the LostTouchCapture raised by the release
        /// does not capture the device again.
        /// </summary>
        void ReleaseCurrentDevice()
        {
            if (currentDevice != null)
            {
                TouchDevice device = currentDevice;
                currentDevice = null;
                ReleaseTouchCapture(device);
            }
        }

        void CaptureCurrentDevice(TouchEventArgs e)
        {
            var isCaptured = CaptureTouch(e.TouchDevice);
            if (isCaptured)
            {
                currentDevice = e.TouchDevice;
            }
        }
    }
}
