/*
 * Holds one theatre record as eight plain settable properties with no logic; CreateDate is the
 * only one that is not a string.
 */
using System;

namespace DALVANIX.Models
{
    public class CMSExtend_Theatre
    {
        public string TheatreID { get; set; }
        public string AreaID { get; set; }
        public string TheatreName { get; set; }
        public string TheatreImage { get; set; }
        public string TheatreAddress { get; set; }
        public string TheatreMap { get; set; }
        public DateTime? CreateDate { get; set; }
        public string CreateUser { get; set; }
    }
}
