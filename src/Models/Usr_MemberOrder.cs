using Xamarin.Forms;

namespace DALVANIX.Models
{
    /// <summary>
    /// Booking record for one member, as returned by SearchMyOrderList. The fields through
    /// CreateDate come from the service; YZInfo, TextColor, CanCancel and ShowYZM hold display
    /// state for the order list.
    /// </summary>
    public class Usr_MemberOrder
    {
        public string OrderID { get; set; }

        public string MemberID { get; set; }

        public string CategoryID { get; set; }

        public string CategoryType { get; set; }

        public string TableObject { get; set; }

        public string InstanceObject { get; set; }

        public string OrderTitle { get; set; }

        public string OrderImage { get; set; }

        public string OrderUrl { get; set; }

        public string OrderBeginTime { get; set; }

        public string OrderDetail { get; set; }

        public string OrderState { get; set; }

        public string OrderYZM { get; set; }
        /// <summary>
        /// Nullable, so a booking without a creation time can still be represented.
        /// </summary>
        public System.DateTime? CreateDate { get; set; }

        public string YZInfo { get; set; }
        /// <summary>
        /// A Xamarin.Forms Color, so this type depends on Xamarin.Forms even though it is a plain
        /// model.
        /// </summary>
        public Color TextColor { get; set; }
        public bool CanCancel { get; set; }
        public bool ShowYZM { get; set; }
    }

    
}
