/*
 * Entry subclass that adds nothing beyond the Xamarin.Forms Entry.
 */
using Xamarin.Forms;

namespace DALVANIX.Extended
{
    public class ExtendedEntry: Entry
    {
        public ExtendedEntry()
        {

        }

   
    }
}
