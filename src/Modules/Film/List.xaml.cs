/*
 * Shows a paged list of films for one category, fetched through App.ServiceManager.SearchFilmList
 * using the category, type and state given to the constructor. Each fetched film gets a status
 * text and a color worked out from the current time, its begin and end dates and its seat counts.
 * Its image is swapped for ImageHelper.GetSmallImage's result before the list is bound to
 * MyListView. OnAppearing runs the first load, pull-to-refresh reloads page 1, and the last row
 * appearing appends the next page through LoadMoreData. LoadControl.IsRunning is both the spinner
 * and the busy flag that stops LoadMoreData from overlapping itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DALVANIX.Extended;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using DALVANIX.Helper;
using FFImageLoading.Forms;

namespace DALVANIX.Modules.Film
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class List : ContentPage
    {
        /// <summary>
        /// Binding context built with a reference to this page; replaced on every pull-to-refresh.
        /// </summary>
        ListViewModel _vm;
        public string CategoryID { get; set; } //栏目编号
        public string CategoryName { get; set; } //栏目名称
        public string Type { get; set; }
        public string State { get; set; } //审核状态

        /// <summary>
        /// Stays null until the first load finishes, which is what OnAppearing checks before
        /// loading.
        /// </summary>
        public ObservableCollection<Models.CMSExtend_Film> FilmList { get; set; }  //列表


        /// <summary>
        /// PageIndex is 1-based and is the last page merged into FilmList, so a Count below
        /// PageIndex * PageSize means the service returned a short page and there is nothing more.
        /// </summary>
        public int PageSize = 20;
        public int PageIndex = 1;


        public List(string _CategoryID, string _CategoryName, string _Type, string _State)
		{

            CategoryID = _CategoryID;
            CategoryName = _CategoryName;
            Type = _Type;
            State = _State;


            InitializeComponent();
            //隐藏头部栏
            NavigationPage.SetHasNavigationBar(this, false);

            _vm = new ListViewModel(this);
            this.BindingContext = _vm;
            // Only an empty name falls back to the fixed title; a null name is not equal to "" and
            // goes to the else branch.
            if (CategoryName == "") {
                lbl_title.Text = "在线预订";
            } else
            {
                lbl_title.Text = CategoryName;
            }
           

        }

        //点击列表事件
        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // don't do anything if we just de-selected the row.
            if (e.Item == null) return;

            ListView listView = (ListView)sender;


            // Reads SelectedItem rather than e.Item, so it must run before the selection is
            // cleared below.
            var item = listView.SelectedItem as Models.CMSExtend_Film;



            //deselect the row.
            ((ListView)sender).SelectedItem = null;


            await Navigation.PushAsync(new Detail(item.FilmID));

        }


     

        /// <summary>
        /// 加载数据
        /// </summary>
        private async void LoadData()
        {

            // Paging restarts at page 1 and the fetched collection replaces FilmList instead of
            // being merged into it.
            PageIndex = 1;
            LoadControl.IsRunning = true;
            FilmList = await App.ServiceManager.SearchFilmList(CategoryID, Type, State, PageSize, PageIndex);

            //预约中的
            foreach (Models.CMSExtend_Film item in FilmList)
            {
                // The status checks run in order and later ones override earlier ones. Inside the
                // date range, a LimitNum of 0 means no booking is needed; otherwise the seats left
                // decide, e.g. LimitNum 30 and JoinNum 30 leave 0, giving the full state. Being
                // past the end date or before the begin date then overwrites that result.
                string state = "";
                string color = "";
                //已开始报名  没有结束时间  
                if (DateTime.Now >= item.FilmBeginDate && DateTime.Now <= item.FilmEndDate)
                {
                    if (item.LimitNum != 0)
                    {
                        if (item.LimitNum - item.JoinNum > 0)
                        {
                            state = "我要预约";
                            color = "#fb7a52";
                        }
                        else
                        {
                            state = "预约已满";
                            color = "#e8b88f";
                        }

                    }
                    else
                    {

                        state = "无需预约";
                        color = "#fb7a52";

                    }
                }

                //有结束时间
                if (DateTime.Now > item.FilmEndDate)
                {
                    state = "已结束";
                    color = "#808080";
                }

                //还没开始报名
                if (DateTime.Now < item.FilmBeginDate)
                {

                    state = "预告中";
                    color = "#e22335";
                }


                // Status and color are written onto the model itself, so the rows show them
                // without separate lookups.
                item.Color = color;
                item.State = state;




                // FilmImage is overwritten in place with the helper's result for each fetched
                // film.
                item.FilmImage = ImageHelper.GetSmallImage(item.FilmImage);
            }

            MyListView.ItemsSource = FilmList;

            LoadControl.IsRunning = false;
        }


        //加载完界面后
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // A non-null list means data is already loaded, so coming back from a pushed Detail
            // page keeps the list instead of fetching again.
            if (FilmList == null)
            {
                // The continuation may run off the UI thread, so LoadData, which touches controls,
                // is sent back with BeginInvokeOnMainThread.
                await Task.Delay(300).ContinueWith(
                    t => Device.BeginInvokeOnMainThread(() =>
                    LoadData()
                    ));
            }
        }


        //下拉刷新
        public void RefreshData(object sender, EventArgs e)
        {
            _vm = new ListViewModel(this);
            this.BindingContext = _vm;
            // The pull spinner is stopped at once; LoadControl shows progress during the reload
            // instead.
            MyListView.IsRefreshing = false;
            LoadData();
        }



        public void LastAppear(object sender, ItemVisibilityEventArgs e)
        {

            // Only the last item of FilmList coming into view triggers paging.
            if (FilmList.Last<Models.CMSExtend_Film>().Equals(e.Item))
            {
                // With PageIndex 2 and 33 items, 33 < 40 means the last page was short, so a toast
                // appears instead of a fetch; on page 1 nothing is shown.
                if (FilmList.Count < (PageIndex * PageSize))
                {
                    //表示没有数据...
                    if (PageIndex != 1) DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                }
                else
                {
                    LoadMoreData();
                }
            }
        }

        public async void LoadMoreData()
        {
            // A page still loading would be asked for twice.
            if (LoadControl.IsRunning) return;
            try
            {
                if (FilmList.Count < (PageIndex * PageSize))
                {
                    //表示没有数据...
                    if (PageIndex != 1) DependencyService.Get<IToast>().ShortAlert("没有更多数据");
                }
                else
                {
                    LoadControl.IsRunning = true;
                    // The page number is committed only after items arrive. If the page comes back
                    // empty, PageIndex stays and the Count check still passes, so the same page is
                    // asked for again on the next last-row appearance.
                    int nextPageIndex = PageIndex + 1;
                    ObservableCollection<Models.CMSExtend_Film> listModel = await App.ServiceManager.SearchFilmList(CategoryID, Type, State, PageSize, nextPageIndex);
                    if (listModel.Count > 0)
                    {
                        //预约中的
                        foreach (Models.CMSExtend_Film item in listModel)
                        {
                            string state = "";
                            string color = "";
                            //已开始报名  没有结束时间  
                            if (DateTime.Now >= item.FilmBeginDate && DateTime.Now <= item.FilmEndDate)
                            {
                                if (item.LimitNum != 0)
                                {
                                    if (item.LimitNum - item.JoinNum > 0)
                                    {
                                        state = "我要预约";
                                        color = "#fb7a52";
                                    }
                                    else
                                    {
                                        state = "预约已满";
                                        color = "#e8b88f";
                                    }

                                }
                                else
                                {

                                    state = "无需预约";
                                    color = "#fb7a52";

                                }
                            }

                            //有结束时间
                            if (DateTime.Now > item.FilmEndDate)
                            {
                                state = "已结束";
                                color = "#808080";
                            }

                            //还没开始报名
                            if (DateTime.Now < item.FilmBeginDate)
                            {

                                state = "预告中";
                                color = "#e22335";
                            }


                            item.Color = color;
                            item.State = state;




                            item.FilmImage = ImageHelper.GetSmallImage(item.FilmImage);

                            // Adding to the ObservableCollection updates the bound list one item
                            // at a time.
                            FilmList.Add(item);
                        }

                        PageIndex++;
                    }
                    MyListView.ItemsSource = FilmList;
                    LoadControl.IsRunning = false;
                }
            }
            catch
            {
                // Any exception from the fetch or the status loop lands here; the busy flag is
                // cleared so that a later scroll can try again.
                DependencyService.Get<IToast>().ShortAlert("操作失败,请稍后重试！");
                LoadControl.IsRunning = false;
                // PageIndex stays, so the next scroll asks for the failed page again.
            }

        }




    }
}
