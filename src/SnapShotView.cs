/*
 * Shows a quote board for one security inside a chart add-in, and keeps that security in step with
 * linked views. A timer and visibility changes call Request and timer_Tick, which ask the injected
 * IStockQuote for a snapshot. The responses land in StockDA, and the two response handlers redraw
 * when the reply matches the current code. RequestStarDetail loads a rating table in the
 * background into dtStar. Hovering over the diagram's star area opens an owner-drawn tooltip that
 * renders dtStar as a grid. The four [Dependency] setters must have run before OnLoad, because
 * OnLoad, OnDraw and the requests use those fields without null checks except for style.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Controls;

using BRITEZA.RENRILIN.Remoting;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Entity.Interface;
using BRITEZA.RENRILIN.MVC.EventBroker;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.Client.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    [AddInPart("报价牌", "行情","JRJC", "1.0", "","报价牌")]
    public class SnapShotView : JChart
    {
        private IAddInContainer addInContainer;
        private IRemoting remoting;
        private IStockQuote stockQuote;
        private Style style;
        private SnapShotDiagram diagram = new SnapShotDiagram();
        /// <summary>
        /// The handler is kept in a field so that Dispose can remove the same delegate from the
        /// static UserDefineFactory.Insert event. Otherwise the static event would keep this view
        /// reachable after disposal.
        /// </summary>
        private EventHandler insertHandler;

        public SnapShotView()
        {
            InitializeComponent();
            insertHandler = delegate(object sender, EventArgs e) { Draw(); };
            UserDefineFactory.Insert += insertHandler;
        }

        #region 依赖倒置
        [Dependency]
        public IAddInContainer AddInContainer
        {
            set { this.addInContainer = value; }
        }

        [Dependency]
        public IRemoting Remoting
        {
            set { remoting = value; }
        }

        [Dependency]
        public IStockQuote StockQuote
        {
            set { this.stockQuote = value; }
        }

        [Dependency]
        public Style Style
        {
            set { this.style = value; }
        }
        #endregion

        #region 联动事件
        [LinkageEventPublication("切换证券代码")]
        public event EventHandler<DataEventArgs<StockCode>> StockChanged;
        [LinkageEventSubscription("设置证券代码")]
        public void SetStock(object sender, DataEventArgs<StockCode> e)
        {
            if (!diagram.StockCode.Equals(e.Data))
            {
                diagram.StockCode = e.Data;
                if (diagram.StockCode.Exchange == ExchangeType.HKFE)
                    timer.Interval = 2000;
                else timer.Interval=3000;
                Request();
                RequestStarDetail();
            }
        }
        #endregion

        #region 属性
        [Browsable(false)]
        [AddInParameter]
        public StockCode StockCode
        {
            get { return diagram.StockCode; }
            // Assigning an equal code does nothing, so the requests and the StockChanged event
            // fire only on a real change.
            set
            {
                if (!diagram.StockCode.Equals(value))
                {
                    diagram.StockCode = value;
                    Request();
                    RequestStarDetail();
                    if (StockChanged != null)
                    {
                        StockChanged(this, new DataEventArgs<StockCode>(diagram.StockCode));
                    }
                }
            }
        }
        #endregion

        #region 事件处理
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (Visible)
            {
                Request();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The designer starts the timer at 1000 ms, and a static data level slows it to 3000
            // ms. A later SetStock call overrides either value.
            if (remoting.Identity.Right.DataLevel == UserDataLevel.静态)
                timer.Interval = 3000;
            // The star icons are handed to the diagram before the first Request, so the first Draw
            // already has them.
            diagram.InitResx(VersionUtility.GetObject<Icon>("star"), VersionUtility.GetObject<Icon>("stara"));
            Request();
            RequestStarDetail();
        }

        /// <summary>
        /// Draws at once from whatever StockDA already caches, then asks for a fresh snapshot. The
        /// reply comes back through OnSnapShotResponsed or OnResponsed, which redraw. While the
        /// view is hidden, nothing is drawn or requested.
        /// </summary>
        private void Request()
        {
            if (!Visible)
                return;


            this.Draw();
            stockQuote.RequestSnapShot(StockCode.Exchange, StockCode.StockId);
        }

        [EventSubscription("topic://BRITEZA.RENRILIN.Interface/StockQuote/SnapShotResponsed")]
        public void OnSnapShotResponsed(object sender, ResponseEventArgs<StockCode> e)
        {
            // The diagram's Close flag is refreshed on every snapshot reply, even one for another
            // security, before the code is compared.
            diagram.Close = StockDA.Get(ExchangeType.ShangHai).Closed;
            if (StockCode.Equals(e.Data))
            {
                Draw();
            }
        }

        
        [EventSubscription("topic://BRITEZA.RENRILIN.Interface/StockQuote/Responsed")]
        public void OnResponsed(object sender, ResponseEventArgs<ResponseData> e)
        {
            ResponseData data = e.Data;
            // The body layout is an Int32 count, one byte of exchange, 12 bytes of UTF-16 id (6
            // characters), then the snapshot. Offsets run 0 → 4 → 5 → 17, and Load continues from
            // 17. Replies whose count is not 1 are ignored.
            if (data.Command == FutureConstant.FutureSnapShot && data.Usable)
            {
                int offset = 0;
                int count = BitConverter.ToInt32(e.Data.Body, 0);
                offset += 4;
                if (count == 1)
                {
                    ExchangeType exchange = (ExchangeType)e.Data.Body[offset++];
                    string stockId = Encoding.Unicode.GetString(e.Data.Body, offset, 12);
                    offset += 12;
                    if (StockCode.Equals(exchange, stockId))
                    {
                        FutureSnapShot snapshot = new FutureSnapShot();
                        snapshot.Load(e.Data.Body, ref offset);
                        // The snapshot is stored under the code from the reply, so OnDraw's
                        // StockDA.Get(StockCode) picks it up.
                        StockDA.Set<FutureSnapShot>(new StockCode(exchange, stockId), snapshot);
                        Draw();
                    }
                }
            }
        }

        protected override void OnDraw(Graphics g, RectangleF bounds)
        {
            base.OnDraw(g, bounds);
            if (style != null)
            {
                // Users at the 静态 or 试用A2 level make the diagram draw as 权证. All other levels draw
                // as 标准.
                diagram.Init(bounds, style, StockDA.Get(StockCode.Exchange),StockDA.Get(StockCode), (remoting.Identity.Right.DataLevel == UserDataLevel.静态 || remoting.Identity.Right.DataLevel == UserDataLevel.试用A2) ? UserDataLevel.权证 : UserDataLevel.标准);
                diagram.Draw(g);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            switch (e.KeyCode)
            {
                case Keys.Prior:
                    // The code goes through the property setter, so paging also triggers new
                    // requests and publishes StockChanged.
                    StockCode = StockDA.Next(StockCode, -1);
                    break;
                case Keys.Next:
                    StockCode = StockDA.Next(StockCode, 1);
                    break;
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            // One wheel notch is 120, so Delta 240 gives 2 and moves Next by −2, and scrolling
            // down by one notch moves +1. Integer division turns a partial delta such as 60 into
            // 0.
            int delta = e.Delta / 120;
            StockCode = StockDA.Next(StockCode, -delta);
        }
        #endregion

        #region

        /// <summary>
        /// This holds the rating table shown in the tooltip. It is null while a fetch is pending,
        /// when the instrument type has no ratings, or when the fetch failed.
        /// </summary>
        DataTable dtStar=null;

        private void RequestStarDetail()
        {
            // The old table is cleared first, so a tooltip opened during the fetch shows only the
            // empty grid, not the previous security's ratings.
            dtStar=null;
            StockCode code = this.StockCode;
            DataTable table = null;
            Utilities.ExecuteAsync(
                new Utilities.Action(()=>{
                    StockData stock = StockDA.Get(code);
                    // Only Stock, SzStockIndex and BKIndex instruments are queried. For any other
                    // type, or an uncached stock, table stays null.
                    if (stock != null && (stock.Get<StockInfo>().InstrumentType == InstrumentType.Stock || stock.Get<StockInfo>().InstrumentType == InstrumentType.SzStockIndex || stock.Get<StockInfo>().InstrumentType==InstrumentType.BKIndex))
                    table = remoting.RENRILINFactory.GetInitialStaticInfo().GetGradeDestribute(code.StockId);

                })
                , new Utilities.Action(()=>{
                    // A fetch that ends after the stock has changed again is dropped.
                    if (this.StockCode.Equals(code))
                        dtStar = table;
                    // Shows the tooltip only if the mouse is already over the star area (p is
                    // set). The tooltip's Draw event then reads dtStar.
                    DrawStar();
                })
                ,(ex)=>{
                    // Failures are only written to debug output. dtStar stays null.
                    System.Diagnostics.Debug.WriteLine(ex);
                }
                ,this
                );
        }
        /// <summary>
        /// Positions the tooltip relative to the top-level control. When the parent form is not the
        /// top-level window, the form's origin is mapped through its Parent to screen coordinates
        /// and then into the top-level client. The tooltip goes 180 px left and 30 px down from
        /// there. If that would give a negative X, 180 is added first: for p2.X = 100 it becomes
        /// 280, so the tooltip appears at X 100.
        /// </summary>
        private void DrawStar()
        {
            if (!p.IsEmpty)
            {
                if (this.TopLevelControl.Text == this.ParentForm.Text)
                {
                    this.toolTip.Show("0", this.TopLevelControl, this.ParentForm.Bounds.X, this.ParentForm.Bounds.Top + 50);
                }
                else
                {
                    p1 = new Point(this.ParentForm.Bounds.X, this.ParentForm.Bounds.Y);
                    p2 = this.TopLevelControl.PointToClient(this.ParentForm.Parent.PointToScreen(p1));
                    if (p2.X - 180 < 0)
                    {
                        p2.X = p2.X + 180;
                    }
                    this.toolTip.Show("0", this.TopLevelControl, p2.X-180, p2.Y + 30);
                }
            }
            

        }
        #endregion

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // The point p records where the hover started, and a non-empty p means the tooltip is
            // showing. The ToolTip is created once, on first hover, with owner drawing wired to
            // the two handlers below.
            RectangleF bounds = diagram.StarBounds;
            if (bounds.Contains(e.Location))
            {
                if (p.IsEmpty)
                {
                    p = e.Location;
                    if (toolTip == null)
                    {
                        toolTip = new ToolTip();
                        toolTip.OwnerDraw = true;
                        toolTip.Popup += new PopupEventHandler(toolTip_Popup);
                        toolTip.Draw += new DrawToolTipEventHandler(toolTip_Draw);
                    }
                   
                    DrawStar();
                }
            }
            else
            {
                p = Point.Empty;
                if (toolTip != null)
                {
                    toolTip.Hide(this.TopLevelControl);
                }
            }
        }


        /// <summary>
        /// p1 and p2 are scratch points for DrawStar's coordinate mapping.
        /// </summary>
        Point p1, p2 = new Point();
        private Point p;
        private ToolTip toolTip;

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (!p.IsEmpty)
            {
                p = Point.Empty;
                if (toolTip != null)
                {
                    toolTip.Hide(this.TopLevelControl);
                }
            }
        }

        void toolTip_Popup(object sender, PopupEventArgs e)
        {
            // This fixed 380×210 size is what toolTip_Draw divides into cells.
            e.ToolTipSize = new Size(380, 210);
        }

        void toolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            e.Graphics.FillRectangle(Brushes.Black, e.Bounds);
            // A 20 px footer band sits under a 6-row, 7-column grid. At 380×210, cellHeight = (210
            // − 20) / 6 ≈ 31.67 and cellWidth = 380 / 7, which is 54 after integer division.
            float nStarHeight = 20;
           
            float cellHeight = (e.Bounds.Height - nStarHeight) / 6;
            float cellWidth = e.Bounds.Width / 7;

            for (int i = 0; i < 7; i++)
            {
                style.DrawLine(new PointF(e.Bounds.Left, e.Bounds.Y + i * cellHeight), new PointF(e.Bounds.Right, e.Bounds.Y + i * cellHeight), Color.Red, e.Graphics);
               
            }
            // Eight vertical lines at i × 54 end at 378. The horizontal lines run the full width.
            for (int i = 0; i < 8; i++)
            {
                style.DrawLine(new PointF(e.Bounds.X + i * cellWidth, e.Bounds.Top), new PointF(e.Bounds.X + i * cellWidth, e.Bounds.Bottom - nStarHeight), Color.Red, e.Graphics);
                
            }
            // Column 0 labels rows 1–5 with the periods, and row 0 labels columns 1–6. Each text
            // box starts a quarter cell down and is three quarters of a cell high.
            style.DrawString("15天", Color.White, new RectangleF(e.Bounds.Left , e.Bounds.Top + cellHeight / 4 + cellHeight, cellWidth, (cellHeight - cellHeight / 4)), StringAlignment.Near, e.Graphics);
            style.DrawString("30天", Color.White, new RectangleF(e.Bounds.Left , e.Bounds.Top + cellHeight / 4 + cellHeight * 2, cellWidth, (cellHeight - cellHeight / 4)), StringAlignment.Near, e.Graphics);
            style.DrawString("60天", Color.White, new RectangleF(e.Bounds.Left , e.Bounds.Top + cellHeight / 4 + cellHeight * 3, cellWidth, (cellHeight - cellHeight / 4)), StringAlignment.Near, e.Graphics);
            style.DrawString("90天", Color.White, new RectangleF(e.Bounds.Left , e.Bounds.Top + cellHeight / 4 + cellHeight * 4, cellWidth, (cellHeight - cellHeight / 4)), StringAlignment.Near, e.Graphics);
            style.DrawString("120天", Color.White, new RectangleF(e.Bounds.Left , e.Bounds.Top + cellHeight / 4 + cellHeight * 5, cellWidth, (cellHeight - cellHeight / 4)), StringAlignment.Near, e.Graphics);

            style.DrawString("报告", Color.White, new RectangleF(e.Bounds.Left + cellWidth, e.Bounds.Top + cellHeight /4 , cellWidth, (cellHeight - cellHeight / 4)), StringAlignment.Center, e.Graphics);
            style.DrawString("买入", Color.White, new RectangleF(e.Bounds.Left + cellWidth * 2, e.Bounds.Top + cellHeight / 4, cellWidth, (cellHeight - cellHeight / 4)), StringAlignment.Center, e.Graphics);
            style.DrawString("增持", Color.White, new RectangleF(e.Bounds.Left + cellWidth * 3, e.Bounds.Top + cellHeight /4 , cellWidth, (cellHeight - cellHeight / 4)), StringAlignment.Center, e.Graphics);
            style.DrawString("中性", Color.White, new RectangleF(e.Bounds.Left + cellWidth * 4, e.Bounds.Top + cellHeight /4, cellWidth, (cellHeight - cellHeight / 4)), StringAlignment.Center, e.Graphics);
            style.DrawString("减持", Color.White, new RectangleF(e.Bounds.Left + cellWidth * 5, e.Bounds.Top + cellHeight /4, cellWidth, (cellHeight - cellHeight / 4)), StringAlignment.Center, e.Graphics);
            style.DrawString("卖出", Color.White, new RectangleF(e.Bounds.Left + cellWidth * 6, e.Bounds.Top + cellHeight /4, cellWidth, (cellHeight - cellHeight / 4)), StringAlignment.Center, e.Graphics);

            if (dtStar != null)
            {
                for(int i=0;i<dtStar.Rows.Count;i++)
                {
                    for (int j = 0; j < dtStar.Columns.Count; j++)
                    {
                        // Table cell [i][j] goes to grid row i + 1 and column j + 1,
                        // right-aligned, so row 0 of the table lines up with the 15天 label.
                        style.DrawString(dtStar.Rows[i][j].ToString(), Color.White, new RectangleF(e.Bounds.Left + (j + 1) * cellWidth, e.Bounds.Top + cellHeight / 4 + cellHeight * (i + 1), cellWidth, (cellHeight - cellHeight / 4)), StringAlignment.Far, e.Graphics);
                    }
                }
            }
            style.DrawRectangle(new RectangleF(e.Bounds.Left, e.Bounds.Top + cellHeight * (6), e.Bounds.Width, nStarHeight), Color.Red, e.Graphics);
            string strRemark = "注：评级代表机构观点，详情拨打《大决策》机构版热线010-55501234";
            using (Font font = new Font(style.DefaultFont.FontFamily, 8))
                e.Graphics.DrawString(strRemark, font, Brushes.WhiteSmoke, e.Bounds.Left, e.Bounds.Top + 3 + cellHeight * (6));
        }


        private void timer_Tick(object sender, EventArgs e)
        {
            // Close is updated before the visibility check, so a hidden view still tracks the
            // Shanghai market state. No request is sent while that market is closed.
            diagram.Close = StockDA.Get(ExchangeType.ShangHai).Closed;
            if (!Visible)
                return;
            if (StockDA.Get(ExchangeType.ShangHai).Closed)
            {
                return;
            }
            stockQuote.RequestSnapShot(StockCode.Exchange, StockCode.StockId);
        }

        #region ComponentDesigner generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Timer timer;

        protected override void Dispose(bool disposing)
        {
            // Removing the handler from the static event only on explicit disposal matches the
            // constructor's subscription.
            if (disposing)
                UserDefineFactory.Insert -= insertHandler;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Interval = 1000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // SnapShotView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SnapShotView";
            this.Size = new System.Drawing.Size(300, 500);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
