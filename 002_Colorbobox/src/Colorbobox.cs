/*
 * Implements a gradient editor: up to seven draggable FlagColor stops sit on panel_ColorBarCtrl
 * above pic_ColorBar, and each stop's pixel Left becomes a fraction of the bar length that feeds a
 * LinearGradientBrush drawn into the bar's background image. Adding, deleting, dragging and the
 * stop update event all end in RealChangeColorBar, which redraws from FlagColorList kept sorted by
 * that fraction. FlagColorSpanArray marks occupied pixel columns and is rebuilt before FindSpan
 * places a new stop and before RefreshMoveSpan limits a drag, so added and dragged stops land in
 * free columns. SaveBar turns stops into JSON strings in SerObject, which outPutXml writes to
 * ColorInfo.xml and LoadColorInfoXml reads back. InputBar rebuilds stops from such strings on the
 * UI message queue, both at Load and from the drop-down of previews.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Xml;
using System.Threading;
using System.Drawing.Drawing2D;
using Newtonsoft.Json;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Diagnostics;
namespace Colorbobox
{
    /// <summary>
    /// 颜色棒控件
    /// </summary>
    public partial class Colorbobox : UserControl
    {
        /// <summary>
        /// 鼠标按下时的横坐标
        /// </summary>
        private int temp;
        /// <summary>
        /// 颜色棒存储对象内容
        /// </summary>
        public List<FlagColor> FlagColorList = new List<FlagColor>();
        /// <summary>
        /// 颜色棒数组
        /// </summary>
        private int[] FlagColorSpanArray ;
        /// <summary>
        /// 当前颜色棒长度
        /// </summary>
        private float curColorBarLenght = 170;
        /// <summary>
        /// 上下颜色棒长度
        /// </summary>
        private float upDownColorBarLenght = 205;
        /// <summary>
        /// 颜色棒窗口控件
        /// </summary>
        System.Windows.Forms.ToolStripDropDown toolStripDropDown = new System.Windows.Forms.ToolStripDropDown();
        /// <summary>
        /// Created anew in every showUpdownList call to wrap upDownPanel, because a
        /// ToolStripDropDown holds ToolStripItems rather than plain controls.
        /// </summary>
        ToolStripControlHost toolStripControlHost;
        /// <summary>
        /// Holds the twenty preview rows; showUpdownList clears and refills it each time the
        /// drop-down opens.
        /// </summary>
        Panel upDownPanel = new Panel();

        /// <summary>
        /// 当前焦点颜色棒的位置
        /// </summary>
        private int CurFocusLastX = 0;
        /// <summary>
        /// 颜色棒目前获取的焦点
        /// </summary>
        public FlagColor FocusFlagColor = new FlagColor();
        /// <summary>
        /// 颜色棒相对于colorbar类的位移量
        /// </summary>
        private float mFlagOffset = 6;
        /// <summary>
        /// 主界面保存的颜色棒集合
        /// </summary>
        public List<string> SerObject = new List<string>();
        /// <summary>
        /// 颜色棒窗口保存的颜色棒集合
        /// </summary>
        public Dictionary<float, System.Drawing.Color> TimerAndColor = new Dictionary<float,System.Drawing.Color>();

        #region 初始化

        public Colorbobox()
        {
            // UserPaint and AllPaintingInWmPaint make the control do its own painting in WM_PAINT,
            // and Opaque skips background erasing; these styles are set before InitializeComponent
            // creates the child controls.
            this.SetStyle(ControlStyles.UserPaint |
                          ControlStyles.AllPaintingInWmPaint |
                          ControlStyles.Opaque |
                          ControlStyles.SupportsTransparentBackColor, true);
          
            InitializeComponent();
            // Bar length and left offset come from the designer layout (170 and 6) instead of the
            // field initializers, so these lines must follow InitializeComponent; every percent
            // conversion divides by this length.
            curColorBarLenght = this.pic_ColorBar.Width;
            mFlagOffset = this.pic_ColorBar.Left;
        }

        /// <summary>
        /// 保存文档
        /// </summary>
        public void SaveBar()
        {
            try
            {
                // SerObject is emptied first so it holds exactly the current stops; an exception
                // mid-loop is swallowed and leaves a partial list.
                this.SerObject.Clear();
                for (int i = 0; i < this.FlagColorList.Count; i++)
                {
                    // Each stop is stored as its pixel Left plus colour, in FlagColorList order,
                    // which SortFlagColor keeps ascending by percent.
                    string tempc = JsonHelper.SerializeObject(new ColorBarObject(this.FlagColorList[i].Left, this.FlagColorList[i].curColor));
                    this.SerObject.Add(tempc);
                }

            }
            catch (Exception ex)
            {
           
            }
        }
        /// <summary>
        /// 输入数据
        /// </summary>
        /// <param name="mSerObject"></param>
        public void InputBar(List<string> mSerObject)
        {
            // Only the posting of the two delegates is inside this try; exceptions thrown later
            // while they run on the UI thread are not caught here.
            try
            {
                // BeginInvoke queues work on the control's message loop and needs a created
                // handle; the clear is queued first, so it runs before the rebuild below.
                if(FlagColorList.Count>0)
                    this.BeginInvoke(new ThreadStart(() =>
                    {
                        DeleteAllFlagColor();
                    })); 

                this.BeginInvoke(new ThreadStart(() =>
                {
                    for (int i = 0; i < mSerObject.Count; i++)
                    {
                        // Each entry is JSON for a ColorBarObject, and its LeftLocation is used
                        // directly as the stop's pixel Left.
                        ColorBarObject tempColorBarObject = JsonHelper.DeserializeJsonToObject<ColorBarObject>(mSerObject[i]);
                        FlagColor temp = new FlagColor();
                        temp.Top = 4;
                        // AddFlagColors refuses anything past seven stops, so extra saved entries
                        // are dropped without notice.
                        this.AddFlagColors(tempColorBarObject.LeftLocation, tempColorBarObject.mColor);
                    }
                    // The first stop in sorted order receives focus, which RefreshSpanArray then
                    // uses as the starting point for the next added stop.
                    if (FlagColorList.Count > 0)
                    {
                        this.FlagColorList[0].isCurFocus = true;
                        FocusFlagColor = FlagColorList[0];
                    }          
                }));

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        public void exportBar()
        {
            // Writes each stop's LeftLocation and colour to debug output only; nothing is stored.
            for (int i = 0; i < this.FlagColorList.Count; i++)
            {
                Debug.WriteLine("Location:" + this.FlagColorList[i].LeftLocation + ",Color:" + this.FlagColorList[i].curColor);
            }
        }
        #endregion
        #region 外观

        /// <summary>
        /// 通过百分比改变颜色棒从左往右颜色布置
        /// </summary>
        /// <param name="mFlagColorList"></param>
        private void RealChangeColorBar(List<FlagColor> mFlagColorList)
        {
            // Collects each stop's colour-and-percent struct in list order; GetColorSmallBarImage
            // pads it with end stops at 0 and 1 and renders the bitmap that replaces the bar's
            // background.
            List<MyColorStruct> tempStructList = new List<MyColorStruct>();
            try
            {
                for (int i = 0; i < mFlagColorList.Count; i++)
                {
                    tempStructList.Add(mFlagColorList[i].iColorStruct);
                }
                this.pic_ColorBar.BackgroundImage = GetColorSmallBarImage(tempStructList);
                this.pic_ColorBar.Refresh();
            }
            catch(Exception ex)
            {
               
            }

        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Every repaint brings the control to the top of its parent's z-order.
            this.BringToFront();
        }

        /// <summary>
        /// 给颜色棒的集合扩展前/后的数值
        /// </summary>
        /// <param name="tempColors"></param>
        /// <param name="isCurColorBar"></param>
        private void CheckColorInfo(ref List<MyColorStruct> tempColors,bool isCurColorBar)
        {
            try
            {

                PointF firstPoint = new Point(0, 0);
                PointF lastPoint = new Point(pic_ColorBar.Width, 0);
                Color fistColor;
                Color lastColor;
                int tempApf = 0, tempBpf = 0; //最前和最后的颜色棒位置下标
                // Finds the entries with the smallest and largest iPoint.X and copies their
                // colours to positions 0 and 1, since LinearGradientBrush blend positions must
                // start at 0 and end at 1. An empty list makes tempColors[0] throw; that is
                // swallowed and the list stays unpadded.
                float tempPapf = tempColors[0].iPoint.X, tempPbpf = tempColors[0].iPoint.X;
                for (int i = 1; i < tempColors.Count; i++)
                {
                    if (tempPapf > tempColors[i].iPoint.X)
                    {
                        tempPapf = tempColors[i].iPoint.X;
                        tempApf = i;
                    }
                    if (tempPbpf < tempColors[i].iPoint.X)
                    {
                        tempPbpf = tempColors[i].iPoint.X;
                        tempBpf = i;
                    }
                }
                 // FromArgb with three components makes the padding colours fully opaque, dropping
                 // any alpha of the end stops.
                 fistColor = Color.FromArgb(tempColors[tempApf].iColor.R, tempColors[tempApf].iColor.G, tempColors[tempApf].iColor.B);
                 lastColor = Color.FromArgb(tempColors[tempBpf].iColor.R, tempColors[tempBpf].iColor.G, tempColors[tempBpf].iColor.B);
                // Inserting at the front and appending at the end keeps positions ascending only
                // when the list was already sorted by percent, as SortFlagColor ensures for
                // FlagColorList.
                tempColors.Insert(0, new MyColorStruct(fistColor, 0f, isCurColorBar ? curColorBarLenght : upDownColorBarLenght));
               
                tempColors.Add(new MyColorStruct(lastColor, 1f, isCurColorBar ? curColorBarLenght : upDownColorBarLenght));

            }
            catch (Exception ex)
            {

            }

        }
        /// <summary>
        /// Returns the bar's current background image itself, not a copy; it is null until a
        /// gradient has been rendered once.
        /// </summary>
        public Bitmap getColorBarBitmap()
        {
          return  (Bitmap)this.pic_ColorBar.BackgroundImage;
        }
        /// <summary>
        /// 颜色棒控件小棒显示渐变色图片
        /// </summary>
        /// <param name="mColorInfo"></param>
        /// <returns></returns>
        private Bitmap GetColorSmallBarImage(List<MyColorStruct> mColorInfo)
        {
            try
            {
                // The bitmap matches pic_ColorBar's size; blend positions are fractions, so the
                // gradient spans the full width at any pixel size.
                Bitmap myBitmap = new Bitmap(pic_ColorBar.Width, pic_ColorBar.Height);
                Graphics g = Graphics.FromImage(myBitmap);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // The list passed in is built fresh by RealChangeColorBar, so the padding entries
                // added here never reach any stop.
                CheckColorInfo(ref mColorInfo,true);
                Color[] colors = new Color[mColorInfo.Count];
                float[] timers = new float[mColorInfo.Count];
                // TimerAndColor is rebuilt on every render as a percent-to-colour map; two entries
                // with the same iPercent, such as a stop at 0 beside the inserted 0 end, make Add
                // throw and fall into the catch.
                TimerAndColor.Clear();
                for (int i = 0; i < mColorInfo.Count; i++)
                {
                    TimerAndColor.Add(mColorInfo[i].iPercent, mColorInfo[i].iColor);             
                    colors[i] = mColorInfo[i].iColor;
                    timers[i] = mColorInfo[i].iPercent;
                }
                ColorBlend my = new ColorBlend(mColorInfo.Count);
                my.Colors = colors;
                my.Positions = timers;
                // The White and Black endpoints given to the brush are replaced by
                // InterpolationColors, which carries the real multi-stop blend.
                using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, pic_ColorBar.Width, pic_ColorBar.Height), Color.White, Color.Black, LinearGradientMode.Horizontal))
                {
                    brush.InterpolationColors = my;
                    g.FillRectangle(brush, new Rectangle(0, 0, pic_ColorBar.Width, pic_ColorBar.Height));
                }
                return myBitmap;
            }
            catch (Exception ex)
            {
                return new Bitmap(0, 0);
            }
        }
        /// <summary>
        /// 颜色棒控件大棒颜色渐变色图片
        /// </summary>
        /// <param name="mColorInfo"></param>
        /// <param name="mWidth"></param>
        /// <param name="mHeight"></param>
        /// <returns></returns>
        private Bitmap GetColorBigBarPicImage(List<MyColorStruct> mColorInfo, int mWidth, int mHeight)
        {     
            try
            {
                // Same rendering as GetColorSmallBarImage at a caller-chosen size, used for
                // drop-down previews; it also overwrites TimerAndColor with the preview's stops.
                Bitmap myBitmap = new Bitmap(mWidth, mHeight);
                Graphics g = Graphics.FromImage(myBitmap);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                CheckColorInfo(ref mColorInfo, true);
                Color[] colors = new Color[mColorInfo.Count];
                float[] timers = new float[mColorInfo.Count];
                TimerAndColor.Clear();
                for (int i = 0; i < mColorInfo.Count; i++)
                {
                    TimerAndColor.Add(mColorInfo[i].iPercent, mColorInfo[i].iColor);
                    colors[i] = mColorInfo[i].iColor;
                    timers[i] = mColorInfo[i].iPercent;
                }
                ColorBlend my = new ColorBlend(mColorInfo.Count);
                my.Colors = colors;
                my.Positions = timers;
                using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, mWidth, mHeight), Color.White, Color.Black, LinearGradientMode.Horizontal))
                {
                    brush.InterpolationColors = my;
                    g.FillRectangle(brush, new Rectangle(0, 0, mWidth, mHeight));
                }
                return myBitmap;
            }
            catch (Exception ex)
            {
                return new Bitmap(0, 0); ;
            }
        }

        #region 下拉按钮
        /// <summary>
        /// 显示颜色棒小窗口
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            // Clicking the pic_show swatch opens the drop-down of saved configurations.
            showUpdownList();
        }
   
        #endregion
        #endregion
        #region 颜色棒控件事件

        private void flagColor1_MouseDown(object sender, MouseEventArgs e)
        {
            FlagColor tempFlagColors = (FlagColor)sender;
            try
            {
                // Rebuilding the occupancy array first makes the move range reflect where every
                // stop sits now, including stops dragged earlier.
                this.RefreshSpanArray();
                //获取当前颜色棒可以移动的位置
                tempFlagColors.canMoveSpan = this.RefreshMoveSpan(tempFlagColors.Left, tempFlagColors.Width);
                // Only the left button records the grab point and moves focus; canMoveSpan above
                // is recomputed for any button.
                if (e.Button == MouseButtons.Left)
                {
                    // e.X is relative to the stop, so temp stores how far into the stop it was
                    // grabbed, and MouseMove keeps that point under the cursor.
                    this.temp = e.X;
                    // Focus is cleared on every stop and each is repainted before the sender alone
                    // is marked focused.
                    for (int i = 0; i < this.FlagColorList.Count; i++)
                    {
                        this.FlagColorList[i].isCurFocus = false;
                        this.FlagColorList[i].Refresh();
                    }
                    tempFlagColors.isCurFocus = true;
                    FocusFlagColor = tempFlagColors;                                           
                }
                Debug.WriteLine("flagColor.TabIndex:" + tempFlagColors.TabIndex);
                Debug.WriteLine("flagColor1_MouseDown---canMoveSpan[0]:" + tempFlagColors.canMoveSpan[0] + ",flagColor.canMoveSpan[1]:" + tempFlagColors.canMoveSpan[1]);
                Debug.WriteLine("flagColor1_MouseDown");
            }
            catch (Exception ex)
            {
        
            }


        }

        /// <summary>
        /// 颜色棒移动事件
        /// </summary>
        private void flagColor1_MouseMove(object sender, MouseEventArgs e)
        {
            FlagColor flagColor=(FlagColor)sender;
            
            if(e.Button==MouseButtons.Left)
            {
                Debug.WriteLine("flagColor.canMoveSpan[0]:" + flagColor.canMoveSpan[0] + ",flagColor.canMoveSpan[1]:" + flagColor.canMoveSpan[1]);
                Debug.WriteLine("e.X:" + e.X + ",temp:" + this.temp + ",flagColor.Left:" + flagColor.Left);
                // New Left is the cursor's movement since the press added to the current Left.
                // Example: grabbed at temp 4, cursor now at e.X 10, Left 50, so tempLeft is 56.
                int tempLeft = e.X - this.temp + flagColor.Left;
                // Values strictly inside canMoveSpan are taken as they are and values beyond a
                // bound are clamped to it; the range ends at the first occupied column on each
                // side, so a dragged stop cannot pass a neighbour and the list stays sorted
                // without re-sorting.
                if (tempLeft > flagColor.canMoveSpan[0] && tempLeft < flagColor.canMoveSpan[1])
                    flagColor.Left = tempLeft;
                if (tempLeft > flagColor.canMoveSpan[1])
                {
                    flagColor.Left = flagColor.canMoveSpan[1];
                }
                if (tempLeft < flagColor.canMoveSpan[0])
                {
                    flagColor.Left = flagColor.canMoveSpan[0];
                }
                // The percent is taken from the stop's centre, Left plus half its width, measured
                // from the bar's left offset. LeftLocation is not updated here; SaveBar reads
                // Left, so saved positions follow the drag.
                flagColor.iColorStruct = new MyColorStruct(flagColor.curColor, this.LeftLocationChangetoPercent(flagColor.Left, mFlagOffset, flagColor.Width / 2), curColorBarLenght);                          
            }
            // The bar is redrawn on every mouse move, even when no button is held.
            this.pic_ColorBar.Refresh();
            this.RealChangeColorBar(FlagColorList);
            Debug.WriteLine("调用了flagColor1_MouseMove");
        }

        /// <summary>
        /// 显示颜色棒小窗口
        /// </summary>
        private void showUpdownList()
        {
            // Rows are 30 px; the panel and host are sized to seven rows (210 px), while the
            // twenty rows are laid out down to 600 px.
            int itemHeight = 30;
            upDownPanel.Size = new Size(this.panel_ColorBarCtrl.Width, itemHeight * 7);
            // Clearing here makes the Count check below always pass, so the rows and host are
            // rebuilt each time the drop-down opens.
            upDownPanel.Controls.Clear();
            this.toolStripDropDown.Items.Clear();

            try
            {
                if (upDownPanel.Controls.Count <= 0)
                {
                    for (int i = 0; i < 20; i++)
                    {
                        ItemImage temp = new ItemImage();
                        temp.Width = this.panel_ColorBarCtrl.Width;
                        temp.Height = itemHeight;
                        temp.Left = 0;
                        temp.Top = itemHeight * i;
                        // Row tint runs from (125, 188, 30) at i = 0 to (239, 93, 30) at i = 19,
                        // staying within byte range.
                        temp.BackColor = Color.FromArgb(125 + 6 * i, 188 - 5 * i, 30);
                        temp.MouseDown += Xx_MouseDown;
                        temp.MouseEnter += Xx_MouseEnter;
                        temp.MouseLeave += Xx_MouseLeave;
                        // Every row references the same SerObject list and gets the same preview,
                        // so picking any row reloads the current saved configuration.
                        temp.mSerObject = SerObject;
                        temp.BackgroundImage = this.getBackColorImage(SerObject, temp.Width, temp.Height);
                        upDownPanel.Controls.Add(temp);
                    }
                    toolStripControlHost = new System.Windows.Forms.ToolStripControlHost(upDownPanel);
                    toolStripControlHost.Margin = System.Windows.Forms.Padding.Empty;
                    toolStripControlHost.Padding = System.Windows.Forms.Padding.Empty;
                    toolStripControlHost.AutoSize = false;
                    toolStripDropDown.Padding = Padding.Empty;
                    toolStripControlHost.Size = new System.Drawing.Size(this.panel_ColorBarCtrl.Width, itemHeight * 7);
                    this.toolStripDropDown.Items.Add(toolStripControlHost);
                }
                // Shown just under the bar, at the panel's left and y = 7 + 15 + 7 = 29 in this
                // control's coordinates.
                this.toolStripDropDown.Show(this, this.panel_ColorBarCtrl.Left, this.pic_ColorBar.Top + this.pic_ColorBar.Height + 7);
            }
            catch (Exception ex)
            {
            }
        }
 
        private Bitmap getBackColorImage(List<string> mSerObject,int mWidth,int mHeight)
        {
            // Rebuilds stop structs from the saved JSON with the half-width fixed at 6 and percent
            // relative to the small bar's length; for example, LeftLocation 28 gives (28 - 6 + 6)
            // / 170 ≈ 0.165, which scales to any preview width because blend positions are
            // fractions.
            List<MyColorStruct> tempColorInfo = new List<MyColorStruct>();
            for (int i = 0; i < mSerObject.Count; i++)
            {
                ColorBarObject tempColorBarObject = JsonHelper.DeserializeJsonToObject<ColorBarObject>(mSerObject[i]);
                float mPercent = LeftLocationChangetoPercent(tempColorBarObject.LeftLocation, mFlagOffset, 6);
                tempColorInfo.Add(new MyColorStruct(tempColorBarObject.mColor, mPercent, curColorBarLenght));
            }
            return GetColorBigBarPicImage(tempColorInfo, mWidth, mHeight);
        }

        /// <summary>
        /// 颜色棒小窗口鼠标左键点击后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Xx_MouseDown(object sender, MouseEventArgs e)
        {
            // InputBar only posts the rebuild, so the drop-down is hidden before the stops
            // actually change.
            ItemImage ctrl = (ItemImage)sender;
            this.InputBar(ctrl.mSerObject);
            this.toolStripDropDown.Hide();
        }
        
        private void Xx_MouseLeave(object sender, EventArgs e)
        {
            // The cast requires ItemImage to be a PictureBox; Refresh repaints the row and so
            // erases the border drawn on enter.
            PictureBox ctrl = (PictureBox)sender;
            ctrl.Refresh();
        }

        /// <summary>
        /// 鼠标进入事件
        /// </summary>
        private void Xx_MouseEnter(object sender, EventArgs e)
        {
            PictureBox ctrl = (PictureBox)sender;
            Rectangle rect = new Rectangle(0, 0, ctrl.Width, ctrl.Height);
            try
            {

                if (rect.Width > 0 && rect.Height > 0)
                {
                    // Drawing through CreateGraphics is not kept: the border disappears at the
                    // next repaint, which MouseLeave forces.
                    Graphics g = ctrl.CreateGraphics();
                    g.DrawRectangle(new Pen(Color.White, 2f), rect);
                }
            }
            catch (Exception ex)
            {
             
            }
        

        }
        #endregion

        #region 增加删除颜色棒
        /// <summary>
        /// 增加颜色棒
        /// </summary>
        public bool AddFlagColor() //增加颜色棒
        {
            try
            {
                // No more than seven stops are allowed; the eighth request returns false.
                if (this.FlagColorList.Count < 7)
                {
                   FlagColor tempFlagColor = new FlagColor();
                    tempFlagColor.Top = 4;
                    // The first stop sits at Left 6, the bar's left edge, starts focused and red,
                    // and needs no space search because the bar is empty.
                    if (this.FlagColorList.Count == 0)
                    {
                        tempFlagColor.Left = 6;
                        tempFlagColor.isCurFocus = true;
                        tempFlagColor.MouseDown += new MouseEventHandler(this.flagColor1_MouseDown);
                        tempFlagColor.MouseMove += new MouseEventHandler(this.flagColor1_MouseMove);
                        tempFlagColor.UpdataColorBarEvent += TempFlagColor_UpdataColorBarEvent;
                        tempFlagColor.DoubleClick += TempFlagColor_DoubleClick;
                        tempFlagColor.iColorStruct = new MyColorStruct(System.Drawing.Color.Red, this.LeftLocationChangetoPercent(tempFlagColor.Left, mFlagOffset, tempFlagColor.Width / 2), curColorBarLenght);
                        tempFlagColor.curColor = Color.Red;
                        this.panel_ColorBarCtrl.Controls.Add(tempFlagColor);
                        this.FlagColorList.Add(tempFlagColor);
                    }
                    else
                    {
                        int Location = tempFlagColor.Width;
                        this.RefreshSpanArray();
                        // Looks for a free run longer than the stop's width plus 2 px, first from
                        // the focused stop's right edge, then from column 6 across the whole bar;
                        // if neither finds one, no stop is added.
                        int ReturnValue = this.FindSpan(FlagColorSpanArray, this.CurFocusLastX, tempFlagColor.Width + 2);
                        if (ReturnValue < 0)
                            ReturnValue = this.FindSpan(FlagColorSpanArray, 6, tempFlagColor.Width + 2);
                        if (ReturnValue < 0)
                            return false;
                        tempFlagColor.Left = ReturnValue;
                        tempFlagColor.LeftLocation = ReturnValue;
                        tempFlagColor.MouseDown += new MouseEventHandler(this.flagColor1_MouseDown);
                        tempFlagColor.MouseMove += new MouseEventHandler(this.flagColor1_MouseMove);
                        tempFlagColor.UpdataColorBarEvent += TempFlagColor_UpdataColorBarEvent;
                        tempFlagColor.DoubleClick += TempFlagColor_DoubleClick;
                        // The new stop takes the colour the current gradient already shows at
                        // pixel (Left + 6, 4), so adding it leaves the bar's look nearly unchanged
                        // until it is moved or recoloured.
                        tempFlagColor.iColorStruct = new MyColorStruct(this.getColorBarColor(tempFlagColor.Left), this.LeftLocationChangetoPercent(tempFlagColor.Left, mFlagOffset, tempFlagColor.Width / 2), curColorBarLenght);
                        tempFlagColor.curColor = this.getColorBarColor(tempFlagColor.Left);
                        // The array is rebuilt before computing the range, but the new stop is not
                        // yet in FlagColorList, so its own columns are not marked.
                        this.RefreshSpanArray();
                        tempFlagColor.canMoveSpan = this.RefreshMoveSpan(tempFlagColor.Left, tempFlagColor.Width);
                        this.panel_ColorBarCtrl.Controls.Add(tempFlagColor);
                        this.FlagColorList.Add(tempFlagColor);
                    }                  
                    // Sorting by percent must come before the redraw, because the blend positions
                    // have to ascend.
                    this.SortFlagColor();
                    this.RealChangeColorBar(FlagColorList);             
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Any exception is shown to the user and reported as false.
                MessageBox.Show(ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// 根据初始化数据
        /// </summary>
        /// <param name="Locapersent"></param>
        /// <param name="flagColor"></param>
        /// <returns></returns>
        public bool AddFlagColors(int Locapersent,Color flagColor) //增加颜色棒
        {
            try
            {
                // Locapersent is used as a pixel Left, not a percentage; only negative values are
                // refused, and no overlap check against existing stops is made.
                int Location = Locapersent;
                if (this.FlagColorList.Count < 7)
                {                    
                    FlagColor tempFlagColor = new FlagColor();
                    tempFlagColor.Top = 4;
                    int temp = tempFlagColor.Width;
                    this.RefreshSpanArray();
                    if (Location < 0)
                        return false;                     
                    tempFlagColor.Left = Location;
                    tempFlagColor.LeftLocation = Location;
                    tempFlagColor.MouseDown += new MouseEventHandler(this.flagColor1_MouseDown);
                    tempFlagColor.MouseMove += new MouseEventHandler(this.flagColor1_MouseMove);
                    tempFlagColor.UpdataColorBarEvent += TempFlagColor_UpdataColorBarEvent;
                    tempFlagColor.DoubleClick += TempFlagColor_DoubleClick;
                    tempFlagColor.iColorStruct = new MyColorStruct(flagColor, this.LeftLocationChangetoPercent(tempFlagColor.Left, mFlagOffset, tempFlagColor.Width / 2), curColorBarLenght);
                    tempFlagColor.curColor = flagColor;
                    this.RefreshSpanArray();
                    tempFlagColor.canMoveSpan = this.RefreshMoveSpan(tempFlagColor.Left, tempFlagColor.Width);
                    this.panel_ColorBarCtrl.Controls.Add(tempFlagColor);
                    this.FlagColorList.Add(tempFlagColor);                  
                    this.SortFlagColor();
                    this.RealChangeColorBar(FlagColorList);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// 删除选中的颜色棒
        /// </summary>
        /// <returns></returns>
        public bool DeleteFlagColor()
        {
            try
            {
                // With one stop left nothing is removed; the method still refocuses that stop and
                // returns true.
                if (this.FlagColorList.Count > 1)
                {
                    for (int i = 0; i < this.FlagColorList.Count; i++)
                    {
                        // Each focused stop has its handlers detached, is disposed, which takes it
                        // off the panel, and is removed from the list.
                        if (this.FlagColorList[i].isCurFocus)
                        {
                            this.FlagColorList[i].UpdataColorBarEvent -= TempFlagColor_UpdataColorBarEvent;
                            this.FlagColorList[i].DoubleClick -= TempFlagColor_DoubleClick;
                            this.FlagColorList[i].Dispose();
                            this.FlagColorList.RemoveAt(i);
                            this.RefreshSpanArray();
                            this.SortFlagColor();
                        }
                    }

                }
                // If the list is empty, index 0 throws and the catch returns false.
                this.FlagColorList[0].isCurFocus = true;
                FocusFlagColor = this.FlagColorList[0];
                this.FlagColorList[0].Refresh();
                this.RealChangeColorBar(FlagColorList);
                return true;
            }
            catch (System.Exception)
            {

                return false;
            }
        }
        /// <summary>
        /// 删除所有颜色棒
        /// </summary>
        public bool DeleteAllFlagColor()
        {
            try
            {
            // Counts the panel's non-stop children (six from the designer) and moves each stop off
            // to Left -15.
            int ictrlNum=0;
                    foreach (Control ctrl in panel_ColorBarCtrl.Controls)
                    {
                        if (ctrl is FlagColor)
                        {
                            ctrl.Left = -15;
                        }
                        else
                        {
                         ictrlNum++;
                        }
                    }


                    // Disposing a control removes it from its parent, so this loops until only the
                    // non-stop children remain on the panel.
                    while (panel_ColorBarCtrl.Controls.Count > ictrlNum)
                    {
                        for (int i = 0; i < this.FlagColorList.Count; i++)
                        {
                            this.FlagColorList[i].Dispose();
                        }
                    }

                    // The list is cleared only after the panel is emptied; the redraw then runs
                    // with no stops.
                    this.FlagColorList.Clear();
               
                this.RealChangeColorBar(FlagColorList);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 颜色棒的更新事件
        /// </summary>
        private void TempFlagColor_UpdataColorBarEvent()
        {
            try
            {
                // Raised by a FlagColor through UpdataColorBarEvent; redraws the gradient from all
                // stops.
                this.RealChangeColorBar(FlagColorList);
            }
            catch (Exception ex)
            {
             
            }
            
        }

        private void TempFlagColor_DoubleClick(object sender, EventArgs e)
        {
            Random random = new Random();
            int red = random.Next(0, 255);
            // Random.Next(0, 255) excludes 255, so each channel falls in 0..254; the colour is
            // applied through setCurColor and the stop repainted.
            Color tempColor = Color.FromArgb((byte)random.Next(0, 255), (byte)random.Next(0, 255), (byte)random.Next(0, 255));
            FlagColor flagColor = (FlagColor)sender;
            flagColor.setCurColor(tempColor);
            flagColor.Refresh();

        }

        /// <summary>
        /// 查找颜色棒数组中间的空白段
        /// </summary>
        /// <param name="Span"></param>
        /// <param name="ActionNum"></param>
        /// <param name="sizeWidth"></param>
        private int FindSpan(int[] Span, int ActionNum, int sizeWidth)
        {
            // Span holds 1 for occupied columns. From ActionNum, j counts free columns in the
            // current run and place keeps its first and closing index; the first run longer than
            // sizeWidth wins, and the result is its midpoint minus half the width, a Left that
            // centres the new stop in the gap.
            int head = 0;
            int[] place = { -1, -1 };
            bool end = false;
            try
            {
                for (int i = ActionNum, j = 0; i < Span.Length; i++)
                {
                    if (Span[i] == 0 && place[0] == -1)
                        place[0] = i;
                    if (Span[i] == 0)
                        j++;
                    // A run closes where a free column meets an occupied one or the array end.
                    // Example: columns 20 to 49 free, 50 occupied, sizeWidth 14: j = 30 > 14,
                    // result 20 + 15 - 7 = 28. With ActionNum 0, Span[i - 1] reads index -1,
                    // throws and returns -1, and AddFlagColor then retries from 6.
                    if (Span[i - 1] == 0 && (Span[i] == 1 || i == Span.Length - 1))
                    {
                        place[1] = i;
                        if (j > sizeWidth)
                        {
                            end = true;
                            break;
                        }
                        else
                        {
                            // Runs that are too short are discarded and the scan continues to the
                            // right.
                            place[0] = -1;
                            place[1] = -1;
                            j = 0;//没有找到适合的空白段
                        }
                    }

                }
                if (end)
                {
                    return place[0] + (place[1] - place[0]) / 2 - sizeWidth / 2;
                }
                else
                    return -1;
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        /// <summary>
        /// 刷新颜色棒数组
        /// </summary>
        private void RefreshSpanArray()  //刷新颜色棒数组
        {
            try
            {
                // One entry per panel column from 0 to the bar's right end (6 + 170 = 176); 1
                // marks a column covered by a stop.
                FlagColorSpanArray = new int[pic_ColorBar.Width + pic_ColorBar.Left];
                for (int i = 0; i < this.FlagColorList.Count; i++)
                {

                    for (int j = this.FlagColorList[i].Left; j < this.FlagColorList[i].Left + this.FlagColorList[i].Width; j++)
                    {
                        // Columns past the bar are skipped; a negative Left throws, which is
                        // swallowed and leaves the array partly filled.
                        if (j < pic_ColorBar.Width + pic_ColorBar.Left)
                            FlagColorSpanArray[j] = 1;
                    }
                    if (this.FlagColorList[i].isCurFocus)
                    {
                        // Stores the focused stop's right edge as FindSpan's starting column; with
                        // no focused stop the previous value stays.
                        CurFocusLastX = this.FlagColorList[i].Left + this.FlagColorList[i].Width;
                    }
                }
            }
            catch (Exception ex)
            {

            }

        }
        /// <summary>
        /// 刷新颜色棒可移动区间
        /// </summary>
        /// <param name="FlagCtrlLeft"></param>
        /// <param name="FlagCtrlwidth"></param>
        /// <returns></returns>
        private int[] RefreshMoveSpan(int FlagCtrlLeft, int FlagCtrlwidth)
        {
            // Starting one column outside the stop, each bound walks outward over free columns,
            // the left walk stopping above column 5 and the right at the array end; the right
            // bound is then reduced by width - 1 to become the largest allowed Left. Example with
            // width 12, Left 50 and no other stops: left bound 5, right bound 176 - 11 = 165.
            int[] temp = new int[2];//可移动片段的数组下标
            temp[0] = FlagCtrlLeft - 1;
            temp[1] = FlagCtrlLeft + FlagCtrlwidth + 1;
            try
            {
                for (int i = temp[0]; i > 5; i--)
                {
                    if (FlagColorSpanArray[i] == 0)
                        temp[0] -= 1;
                    else
                        break;
                }
                for (int i = temp[1]; i < FlagColorSpanArray.Length; i++)
                {
                    if (FlagColorSpanArray[i] == 0)
                        temp[1] += 1;
                    else
                        break;
                }
                temp[1] -= (FlagCtrlwidth - 1);

            }
            catch (Exception)
            {
                // Index errors are rethrown to the caller instead of swallowed.
                throw;
            }
            return temp;
        }
        /// <summary>
        /// 颜色棒相对于colorbar类的位置转化为百分比
        /// </summary>
        /// <param name="mLeft"></param>
        /// <returns></returns>
        private float LeftLocationChangetoPercent(int mLeft, float mOffset, float mFlagHalf)
        {
            // The stop's centre measured from the bar's start, divided by the bar length; results
            // at or below 0 become 0, and no upper clamp is applied. Example: Left 6, offset 6,
            // half 6 gives 6 / 170 ≈ 0.035.
            if (mLeft - mOffset + mFlagHalf <= 0)
                return 0;
            else
                return (mLeft - mOffset + mFlagHalf) / curColorBarLenght;
        }

        /// <summary>
        /// 颜色棒相对于colorbar类的位置获取该下标的颜色值
        /// </summary>
        /// <param name="mLeftLocation"></param>
        /// <returns></returns>
        private Color getColorBarColor(int mLeftLocation)
        {
            // Copies the bar image and samples column mLeftLocation + 6, row 4; the bar must
            // already have a background image.
            Bitmap CurBarBitmap = new Bitmap(this.pic_ColorBar.BackgroundImage);
            return CurBarBitmap.GetPixel(mLeftLocation + 6, 4);
        }
    


        #endregion
        #region 颜色管理
        /// <summary>
        /// 将颜色棒集合排列
        /// </summary>
        private void SortFlagColor()
        {
            // OrderBy builds a new list, so FlagColorList is a different instance afterwards, and
            // outside code holding the old public reference does not see later changes.
            this.FlagColorList = this.FlagColorList.OrderBy(s => s.iColorStruct.iPercent).ToList();
       
            for (int i = 0; i < this.FlagColorList.Count; i++)
            {
                Debug.WriteLine("TabIndex:" + this.FlagColorList[i].TabIndex + "iPercent: " + this.FlagColorList[i].iColorStruct.iPercent);
            }
        }
        #endregion
        //增加颜色棒
        private void button1_Click(object sender, EventArgs e)
        {
            // Adds one stop, then writes all stops to debug output.
            this.AddFlagColor();
            this.exportBar();
        }

      

        //导入颜色棒配置
        private void button2_Click(object sender, EventArgs e)
        {
            this.InputBar(this.SerObject);
        }
        //清空所有颜色棒
        private void button3_Click(object sender, EventArgs e)
        {
            this.DeleteAllFlagColor();
        }
        //删除颜色棒
        private void button4_Click(object sender, EventArgs e)
        {
            this.DeleteFlagColor();
        }
        //保存颜色棒配置
        private void button5_Click(object sender, EventArgs e)
        {
            this.SaveBar();
        }     
        #region XML操作
        /// <summary>
        /// 从Xml中获取数据
        /// </summary>
        public void LoadColorInfoXml()
        {
            try
            {
                // SerObject is cleared before reading, so a failed load leaves it empty.
                this.SerObject.Clear();
           
              DataSet mDataSet=new DataSet(@"ColorInfo");
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTD processing is prohibited and no XmlResolver is set, so a file containing a
                // DTD raises an error instead of being processed.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                // The relative path resolves against the process's current directory; a missing
                // file throws FileNotFoundException, which Colorbobox_Load catches.
                using (XmlReader reader = XmlReader.Create("ColorInfo.xml", settings))
                {
                    mDataSet.ReadXml(reader);
                }
                for (int i = 0; i < mDataSet.Tables[0].Rows.Count; i++)
                {
                    // Each row's first column is one saved stop string; only the first table is
                    // read, and a file with no tables throws here.
                    this.SerObject.Add(mDataSet.Tables[0].Rows[i][0].ToString());
                }

            }
            catch (Exception ex)
            {
                throw;
            }


        }
        public void outPutXml()
        {
            // Writes SerObject, not the live stops, so SaveBar must run first for the file to
            // match the bar; the single table Info with one string column is what LoadColorInfoXml
            // reads back as column 0 of the first table.
            DataSet dtSet = new DataSet(@"ColorInfo");
            DataTable dt=new DataTable("Info");  
            dt.Columns.Add("ColorObjectString", typeof(string));
            for (int i = 0; i < SerObject.Count; i++)
            {              
                DataRow dr = dt.NewRow(); 
                dr["ColorObjectString"] = this.SerObject[i];
                dt.Rows.Add(dr);                       
            }
            dtSet.Tables.Add(dt);
            if (dtSet.Tables.Count>0)
            UCXML.SaveDSetForPath(dtSet, @"ColorInfo.xml");
        }
        #endregion

        private void btn_outPut_Click(object sender, EventArgs e)
        {
            this.outPutXml();
        }

        private void Colorbobox_Load(object sender, EventArgs e)
        {
            // A missing configuration file leaves the bar without stops; other load exceptions
            // escape the Load handler. The stops appear only after Load returns, because InputBar
            // posts its work.
            try
            {
                this.LoadColorInfoXml();
            }
            catch (System.IO.FileNotFoundException)
            {
            }
            this.InputBar(SerObject);
        }
      

    }
}
