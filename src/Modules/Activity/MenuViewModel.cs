/*
 * Supplies two Xamarin.Forms commands that call back into the Menu page passed to the constructor:
 * ClickCommand acts on a string parameter, and CategoryCommand hands its parameter unchanged to
 * CategorySecondStyle.
 */
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALVANIX.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace DALVANIX.Modules.Activity
{
    public class MenuViewModel
    {
        public string SelectCategoryID { get; set; }
        public string SelectCategoryName { get; set; }
        public string SelectTypeName { get; set; }
        public string SelectStateName { get; set; }
        public Command ClickCommand { get; set; }
        public Command CategoryCommand { get; set; }

        public MenuViewModel(Menu page)
        {
            ClickCommand = new Command((parameter) =>
            {
                // The cast uses as, so a non-string or null parameter becomes null and matches
                // neither branch, making the command do nothing.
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
                page.CategorySecondStyle(parameter);
            });

        }
    }

}
