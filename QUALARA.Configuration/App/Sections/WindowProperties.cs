/*
 * Holds a window's position, size and maximized flag, with fixed defaults. Height and Width fall
 * back to 400 whenever a negative value is read, and they write that fallback into the backing
 * field. A call to SetDefault with no arguments binds to the parameterless overload rather than
 * the one with optional parameters; both give the same result.
 */
namespace QUALARA.Configuration.App.Sections
{
    public class WindowProperties : IConfigurationSection
    {
        public WindowProperties()
        {
            SetDefault();
        }

        double _height;
        double _width;

        /// <summary>
        /// Instance field initializers run before the constructor body, so these defaults are
        /// already set when the constructor calls SetDefault.
        /// </summary>
        double _DEFAULT_TOP = 100;
        double _DEFAULT_LEFT = 100;
        double _DEFAULT_HEIGHT = 400;
        double _DEFAULT_WIDTH = 400;
        bool _DEFAULT_MAXIMIZED = false;

        public double Top { get; set; }
        public double Left { get; set; }
        public double Height {
            get
            {
                // Example: after Height is set to -1, reading it stores and returns 400. Zero is
                // kept, since only values below zero are replaced.
                if (_height < 0)
                {
                    _height = _DEFAULT_HEIGHT;
                }
                return _height;
            }
            set
            {
                _height = value;
            }
        }
        public double Width {
            get
            {
                if (_width < 0)
                {
                    _width = _DEFAULT_WIDTH;                    
                }
                return _width;
            }
            set
            {
                _width = value;
            }
        }
        public bool Maximized { get; set; }


        public void SetDefault()
        {
            Top = _DEFAULT_TOP;
            Left = _DEFAULT_LEFT;
            Height = _DEFAULT_HEIGHT;
            Width = _DEFAULT_WIDTH;
            Maximized = _DEFAULT_MAXIMIZED;
        }

        public void Set(WindowProperties copy)
        {
            Top = copy.Top;
            Left = copy.Left;
            Height = copy.Height;
            Width = copy.Width;
            Maximized = copy.Maximized;
        }


        public void SetDefault(double height = 400, double width = 400)
        {
            Top = _DEFAULT_TOP;
            Left = _DEFAULT_LEFT;
            Height = height;
            Width = width;
            Maximized = _DEFAULT_MAXIMIZED;
        }
    }
}
