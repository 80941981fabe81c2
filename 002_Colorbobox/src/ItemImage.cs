/*
 * A PictureBox that also carries a public, initially empty list of strings.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Colorbobox
{
    public class ItemImage : PictureBox
    {
        //主要来放JSON数据
        public List<string> mSerObject = new List<string>();
    }
}
