/*
 * Groups two nested record shapes inside CMSExtend_BookExtend, which has no members of its own;
 * callers name them as CMSExtend_BookExtend.BookEntityDetail and CMSExtend_BookExtend.BookEntity.
 */
namespace DALVANIX.Models
{
    public class CMSExtend_BookExtend
    {
        public class BookEntityDetail
        {
            public string rec_key { get; set; }
            public string barcode { get; set; }
            public string sub_library { get; set; }
            public string hold_allowed { get; set; }
            public string pickup_location { get; set; }
            public string item_process_status { get; set; }
        }

        public class BookEntity
        {
            /// <summary>
            /// All eight properties of BookEntity are strings, so every value is held as text.
            /// </summary>
            public string doc_number { get; set; }
            public string a { get; set; }
            public string b { get; set; }
            public string c { get; set; }
            public string d { get; set; }
            public string e { get; set; }
            public string f { get; set; }
            public string g { get; set; }
        }

    }
}
