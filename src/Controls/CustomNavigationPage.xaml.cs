/*
 * A navigation page that loads its XAML in both constructors and can skip layout passes. When
 * IgnoreLayoutChange is set, size allocations do not reach the base layout.
 */
using Xamarin.Forms;

namespace fenrarel.Controls
{
    public partial class CustomNavigationPage : NavigationPage
    {
        public CustomNavigationPage() : base()
        {
            InitializeComponent();
        }

        public CustomNavigationPage(Page root) : base(root)
        {
            InitializeComponent();
        }

        public bool IgnoreLayoutChange { get; set; }

        /// <summary>
        /// While IgnoreLayoutChange is true, a size change such as a rotation does not re-lay out
        /// the page and keeps the previous layout.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            if (!IgnoreLayoutChange)
            {
                base.OnSizeAllocated(width, height);
            }
        }
    }
}
