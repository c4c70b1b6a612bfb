using Xamarin.Forms;

namespace DALVANIX.UserControls
{
    /// <summary>
    /// 视图边框设计：附加属性圆角、边框颜色、边框宽度，由平台渲染器读取。
    /// </summary>
    public static class Viewdesigner
    {
        /// <summary>
        /// XAML finds each of these by name. CornerRadius needs the field CornerRadiusProperty and
        /// GetCornerRadius and SetCornerRadius on this class, so renaming any one breaks the
        /// markup. The defaults give no rounding, the default color and zero width.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.CreateAttached("CornerRadius", typeof(CornerRadius), typeof(Viewdesigner), default(CornerRadius));
        public static readonly BindableProperty BorderColorProperty = BindableProperty.CreateAttached("BorderColor", typeof(Color), typeof(Viewdesigner), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.CreateAttached("BorderWidth", typeof(double), typeof(Viewdesigner), 0d);

        public static CornerRadius GetCornerRadius(BindableObject view) => (CornerRadius)view.GetValue(CornerRadiusProperty);
        public static void SetCornerRadius(BindableObject view, CornerRadius value) => view.SetValue(CornerRadiusProperty, value);
        public static Color GetBorderColor(BindableObject view) => (Color)view.GetValue(BorderColorProperty);
        public static void SetBorderColor(BindableObject view, Color value) => view.SetValue(BorderColorProperty, value);
        public static double GetBorderWidth(BindableObject view) => (double)view.GetValue(BorderWidthProperty);
        public static void SetBorderWidth(BindableObject view, double value) => view.SetValue(BorderWidthProperty, value);
    }
}
