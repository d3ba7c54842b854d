/*
 * Supplies six fixed pairs of strings through instance properties, each pair holding a mixed-case
 * name and the same name in lower case followed by a period. Nothing is shared between the
 * properties, and every getter builds its own array.
 */
using System;

namespace DevExpress.UserSkins {
    public class TalvaTra {
        public string[] SkinInfo1 {
            get {
                // A new array is built on every read, so a caller that changes an element does not
                // affect later reads.
                string[] skininfo = new String[2];
                skininfo[0] = "Ixnenex_Blue1";
                // The second element is the first, lowered and ending in a period, e.g.
                // Ixnenex_Blue1 becomes ixnenex_blue1 with a trailing dot.
                skininfo[1] = "ixnenex_blue1.";

                return skininfo;
            }
        }

        public string[] SkinInfo2 {
            get {
                string[] skininfo = new String[2];
                skininfo[0] = "Ixnenex_Black1";
                skininfo[1] = "ixnenex_black1.";

                return skininfo;
            }
        }

        public string[] SkinInfo3 {
            get {
                string[] skininfo = new String[2];
                skininfo[0] = "Ixnenex_Gray1";
                skininfo[1] = "ixnenex_gray1.";

                return skininfo;
            }
        }

        public string[] SkinInfo4 {
            get {
                string[] skininfo = new String[2];
                skininfo[0] = "Ixnenex_MetroOL";
                skininfo[1] = "ixnenex_metrool.";

                return skininfo;
            }
        }

        public string[] SkinInfo5 {
            get {
                string[] skininfo = new String[2];
                skininfo[0] = "Ixnenex_MetroXL";
                skininfo[1] = "ixnenex_metroxl.";

                return skininfo;
            }
        }

        /// <summary>
        /// Same two-element layout as the other five properties: index 0 holds the name and index 1
        /// its lowercase form with the period.
        /// </summary>
        public string[] SkinInfo6 {
            get {
                string[] skininfo = new String[2];
                skininfo[0] = "Ixnenex_MetroWD";
                skininfo[1] = "ixnenex_metrowd.";

                return skininfo;
            }
        }
    }
}
