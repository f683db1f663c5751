// Stand-in for the few UI types of the Windows Runtime that the library uses
// (Windows.UI.Xaml, Windows.UI.Xaml.Data, Windows.UI.ViewManagement, Windows.Foundation,
// Windows.Foundation.Metadata, Windows.Globalization.DateTimeFormatting). There is no UI thread here:
// DispatcherTimer ticks on a thread-pool timer, and there is no window.
using System;
using System.Globalization;
using System.Threading;

namespace Windows.Foundation
{
    public struct Rect
    {
        public double Width;
        public double Height;
    }
}

namespace Windows.Foundation.Metadata
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class WebHostHiddenAttribute : Attribute
    {
    }
}

namespace Windows.UI.ViewManagement
{
    public enum ApplicationViewState { FullScreenLandscape, Filled, Snapped, FullScreenPortrait }
}

namespace Windows.UI.Xaml
{
    public class DispatcherTimer
    {
        private Timer _timer;
        private TimeSpan _interval;

        /// <summary>A new interval applies to a running timer too.</summary>
        public TimeSpan Interval
        {
            get { return _interval; }
            set
            {
                _interval = value;
                _timer?.Change(value, value);
            }
        }

        public bool IsEnabled { get { return _timer != null; } }

        public event EventHandler<object> Tick;

        public void Start()
        {
            _timer = new Timer(state => Tick?.Invoke(this, null), null, Interval, Interval);
        }

        public void Stop()
        {
            _timer.Dispose();
            _timer = null;
        }
    }

    /// <summary>No window is shown here, so Current is null.</summary>
    public class Window
    {
        public static Window Current { get { return null; } }

        public Windows.Foundation.Rect Bounds { get; set; }
    }
}

namespace Windows.UI.Xaml.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, string language);

        object ConvertBack(object value, Type targetType, object parameter, string language);
    }
}

namespace Windows.Globalization.DateTimeFormatting
{
    public class DateTimeFormatter
    {
        private readonly string _template;

        public DateTimeFormatter(string template)
        {
            _template = template;
        }

        /// <summary>"shortdate" is the current culture's short date pattern.</summary>
        public string Format(DateTimeOffset value)
        {
            return value.ToString(_template == "shortdate" ? "d" : _template, CultureInfo.CurrentCulture);
        }
    }
}
