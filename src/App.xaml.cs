using System;
using System.Threading.Tasks;
using DALVANIX.Modules;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX
{
    public partial class App : Application
    {
        private const string SplashName = "Splash.txt";

        public static Services.ServiceManager ServiceManager { get; set; }
        public static string FileUrl = "https://www.service.example/";
        public static string ServiceUrl = "https://www.service.example/";
        public static string Token { get; set; }

        public App()
        {
            InitializeComponent();

            ServiceManager = new Services.ServiceManager(new Services.RestService());

            // Not waited for: the read resumes on this (the UI) thread, so blocking it here would
            // never let it finish. MainPage is set once the saved token is read.
            LoadAuthData();
        }

        private async Task LoadAuthData()
        {
            var save = DependencyService.Get<Services.ISaveAndLoad>();
            if (save.FileExists("Auth.txt"))
            {
                // Token stays null when Auth.txt is absent.
                Token = await save.LoadTextAsync("Auth.txt");
            }

            // Index is constructed only after Token has been assigned.
            MainPage = new NavigationPage(new Index());
        }
        protected override void OnStart()
        {
            
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
