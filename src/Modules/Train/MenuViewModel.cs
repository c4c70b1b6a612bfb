using Xamarin.Forms;

namespace DALVANIX.Modules.Train
{
    /// <summary>
    /// 培训筛选页的命令：返回、收起子分类、选择子分类
    /// </summary>
    public class MenuViewModel
    {
        public Command ClickCommand { get; set; }
        public Command CategoryCommand { get; set; }

        public MenuViewModel(Menu page)
        {
            ClickCommand = new Command((parameter) =>
            {
                // A parameter that is not a string, or is neither of these two names, does
                // nothing.
                var name = parameter as string;
                if (name == "btn_back")
                {
                    page.Navigation.PopAsync();
                }
                if (name == "SelectCategoryName")
                {
                    page.CategoryChildrenHide();
                }
            });

            CategoryCommand = new Command((parameter) =>
            {
                // The parameter reaches the page unchanged.
                page.CategorySecondStyle(parameter);
            });
        }
    }
}
