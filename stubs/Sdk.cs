// Stand-in for the trading client's SDK: the types and members that the quote board add-in calls,
// written from its callers. The real SDK ships with the client, which is not here.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.Entity
{
    public enum ExchangeType : byte { XSHG, ShangHai = XSHG, CFFEX, HKFE }

    public enum InstrumentType { STOCK_A, Stock = STOCK_A, STOCK_B, FUND, INDEX, SzStockIndex, BKIndex }

    public class StockCode
    {
        public StockCode(ExchangeType exchange, string stockId)
        {
            Exchange = exchange;
            StockId = stockId;
        }

        public ExchangeType Exchange { get; private set; }
        public string StockId { get; private set; }

        public bool Equals(ExchangeType exchange, string stockId)
        {
            return Exchange == exchange && StockId == stockId;
        }

        public override bool Equals(object obj)
        {
            StockCode other = obj as StockCode;
            return other != null && Equals(other.Exchange, other.StockId);
        }

        public override int GetHashCode()
        {
            return Exchange.GetHashCode() ^ (StockId ?? "").GetHashCode();
        }
    }

    public class StockInfo
    {
        public string Symbol;
        public string StockId;
        public InstrumentType InstrumentType;
        public bool IsIndex;
        public bool IsTopIndex;
        public int Decimals = 2;
        public float PrevClosePx;
        public float Premium;
    }

    public class SnapShot
    {
        public struct OfferBid
        {
            public float Price;
            public int Size;
            public bool IsEmpty { get { return Price == 0 && Size == 0; } }
        }

        public int TradeTime;
        public float LastPx, OpenPx, HighPx, LowPx, QRatio;
        public float TotalVolumeTraded, TotalBuy, TotalSell;
        public float TotalBidQty, TotalOfferQty, WeightedAvgBidPrice, WeightedAvgOfferPrice;
        public OfferBid[] Offers;
        public OfferBid[] Bids;

        /// <summary>No trade price yet.</summary>
        public bool IsEmpty { get { return LastPx == 0; } }
    }

    public class FutureSnapShot
    {
        public float LastPrice, OpenPx, HighPx, LowPx;
        public float TotalVolume, TotalValue, LastVolume, HoldVolume, TotalBuy, TotalSell;
        public SnapShot.OfferBid[] Offers;
        public SnapShot.OfferBid[] Bids;

        public bool IsEmpty { get { return LastPrice == 0; } }

        /// <summary>
        /// Reads the snapshot at offset and moves offset past it: ten little-endian floats in the
        /// order of the fields above, then the offers and the bids, each a 4-byte level count and
        /// per level a float price and an int size.
        /// </summary>
        public void Load(byte[] buffer, ref int offset)
        {
            float[] values = new float[10];
            for (int i = 0; i < values.Length; i++, offset += 4)
                values[i] = BitConverter.ToSingle(buffer, offset);
            LastPrice = values[0]; OpenPx = values[1]; HighPx = values[2]; LowPx = values[3];
            TotalVolume = values[4]; TotalValue = values[5]; LastVolume = values[6];
            HoldVolume = values[7]; TotalBuy = values[8]; TotalSell = values[9];
            Offers = LoadLevels(buffer, ref offset);
            Bids = LoadLevels(buffer, ref offset);
        }

        private static SnapShot.OfferBid[] LoadLevels(byte[] buffer, ref int offset)
        {
            SnapShot.OfferBid[] levels = new SnapShot.OfferBid[BitConverter.ToInt32(buffer, offset)];
            offset += 4;
            for (int i = 0; i < levels.Length; i++, offset += 8)
            {
                levels[i].Price = BitConverter.ToSingle(buffer, offset);
                levels[i].Size = BitConverter.ToInt32(buffer, offset + 4);
            }
            return levels;
        }
    }

    public class IndexData
    {
        public float CloseIndex, OpenIndex, HighIndex, LowIndex, Turnover, TotalVolumeTraded;

        public bool IsEmpty { get { return CloseIndex == 0; } }
    }

    public class FinancialInfo
    {
        public float OutStandingShares, PublicFloatShareQty, EarningPerShare, AvgValuePerShare;
    }

    public class QuoteInfo
    {
        public float Star;
    }

    public class MarketInfo
    {
        public bool Closed;
        public int StockUpCount, StockDownCount, StockEqualCount;
    }

    /// <summary>The records known for one code, by type.</summary>
    public class StockData
    {
        private readonly Dictionary<Type, object> records = new Dictionary<Type, object>();

        public StockData()
        {
            StockCalc = new StockCalc(this);
        }

        public StockCalc StockCalc { get; private set; }

        /// <summary>The stored record of type T, or an empty one.</summary>
        public T Get<T>() where T : new()
        {
            object value;
            return records.TryGetValue(typeof(T), out value) ? (T)value : new T();
        }

        public void Set(object value)
        {
            records[value.GetType()] = value;
        }
    }

    /// <summary>Figures derived from a code's records.</summary>
    public class StockCalc
    {
        private readonly StockData data;

        public StockCalc(StockData data)
        {
            this.data = data;
        }

        public float GetUpDownRange()
        {
            return data.Get<SnapShot>().LastPx - data.Get<StockInfo>().PrevClosePx;
        }

        public float GetUpDownRadio()
        {
            float prevClose = data.Get<StockInfo>().PrevClosePx;
            return prevClose <= 0 ? 0 : GetUpDownRange() / prevClose;
        }

        public float GetTurnOverRate()
        {
            float floatShares = data.Get<FinancialInfo>().PublicFloatShareQty;
            return floatShares <= 0 ? 0 : data.Get<SnapShot>().TotalVolumeTraded / floatShares;
        }

        public float GetPERadio()
        {
            float eps = data.Get<FinancialInfo>().EarningPerShare;
            return eps <= 0 ? 0 : data.Get<SnapShot>().LastPx / eps;
        }
    }
}

namespace BRITEZA.RENRILIN.Entity.Interface
{
    public interface IStockQuote
    {
        void RequestSnapShot(ExchangeType exchange, string stockId);
    }

    public class ResponseEventArgs<T> : EventArgs
    {
        public ResponseEventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }

    public class ResponseData
    {
        public int Command;
        public bool Usable;
        public byte[] Body;
    }
}

namespace BRITEZA.RENRILIN.Controls
{
    /// <summary>A double-buffered control that paints through OnDraw.</summary>
    public class JChart : UserControl
    {
        public JChart()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            OnDraw(e.Graphics, ClientRectangle);
        }

        protected virtual void OnDraw(Graphics g, RectangleF bounds)
        {
        }

        public void Draw()
        {
            Invalidate();
        }
    }
}

namespace BRITEZA.RENRILIN.Remoting
{
    /// <summary>The user's data levels. 权证 and 标准 double as the depth of the book drawn.</summary>
    public static class UserDataLevel
    {
        public const int 静态 = 0;
        public const int 试用A2 = 1;
        public const int 权证 = 5;
        public const int 标准 = 10;
    }

    public class Right
    {
        public int DataLevel;
    }

    public class Identity
    {
        public Identity()
        {
            Right = new Right();
        }

        public Right Right { get; private set; }
    }

    public interface IInitialStaticInfo
    {
        /// <summary>Rating counts of a code: one row a period, six count columns.</summary>
        DataTable GetGradeDestribute(string stockId);
    }

    public interface IRemotingFactory
    {
        IInitialStaticInfo GetInitialStaticInfo();
    }

    public interface IRemoting
    {
        Identity Identity { get; }
        IRemotingFactory RENRILINFactory { get; }
    }
}

namespace BRITEZA.RENRILIN.AddIn
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AddInPartAttribute : Attribute
    {
        public AddInPartAttribute(string name, string category, string author, string version, string description, string title)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class AddInParameterAttribute : Attribute
    {
    }

    public interface IAddInContainer
    {
    }

    [AttributeUsage(AttributeTargets.Event)]
    public class LinkageEventPublicationAttribute : Attribute
    {
        public LinkageEventPublicationAttribute(string topic)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class LinkageEventSubscriptionAttribute : Attribute
    {
        public LinkageEventSubscriptionAttribute(string topic)
        {
        }
    }
}

namespace BRITEZA.RENRILIN.IoC
{
    [AttributeUsage(AttributeTargets.Property)]
    public class DependencyAttribute : Attribute
    {
    }
}

namespace BRITEZA.RENRILIN.MVC.EventBroker
{
    [AttributeUsage(AttributeTargets.Method)]
    public class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic)
        {
        }
    }

    public class DataEventArgs<T> : EventArgs
    {
        public DataEventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }
}

namespace BRITEZA.RENRILIN.Client.Common
{
    public static class UnitAmend
    {
        public const float TEN_THOUSAND = 1e4f;
        public const float HUNDRED_MILLION = 1e8f;
    }

    public static class FutureConstant
    {
        public const int FutureSnapShot = 0x0301;
    }

    /// <summary>Colours, fonts and the drawing helpers of the board.</summary>
    public class Style
    {
        public Color BackColor = Color.Black;
        public Color ForeColor = Color.DarkRed;
        public Color TagColor = Color.Silver;
        public Color OtherColor = Color.Yellow;
        public Color VolumeColor = Color.Cyan;
        public Color UpColor = Color.Red;
        public Color DownColor = Color.Lime;
        public Color EqualColor = Color.White;
        public Color FlagColor = Color.Orange;
        public Color ShadowColor = Color.FromArgb(40, 40, 40);
        public int RowHeight = 20;
        public Font DefaultFont = new Font(FontFamily.GenericSansSerif, 9);
        public Font DefaultNumberFont = new Font(FontFamily.GenericMonospace, 9);

        public Color GetUpDownColor(float change)
        {
            return change > 0 ? UpColor : change < 0 ? DownColor : EqualColor;
        }

        public void DrawString(string text, Color color, RectangleF rect, Graphics g)
        {
            DrawString(text, color, rect, StringAlignment.Near, DefaultFont, g);
        }

        public void DrawString(string text, Color color, RectangleF rect, StringAlignment alignment, Graphics g)
        {
            DrawString(text, color, rect, alignment, DefaultFont, g);
        }

        public virtual void DrawString(string text, Color color, RectangleF rect, StringAlignment alignment, Font font, Graphics g)
        {
            using (Brush brush = new SolidBrush(color))
            using (StringFormat format = new StringFormat { Alignment = alignment, LineAlignment = StringAlignment.Center })
                g.DrawString(text, font, brush, rect, format);
        }

        public virtual void DrawRectangle(RectangleF rect, Color color, Graphics g)
        {
            using (Pen pen = new Pen(color))
                g.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
        }

        public virtual void FillRectangle(RectangleF rect, Color color, Graphics g)
        {
            using (Brush brush = new SolidBrush(color))
                g.FillRectangle(brush, rect);
        }

        public void DrawHLine(float y, RectangleF bounds, Color color, Graphics g)
        {
            DrawLine(new PointF(bounds.Left, y), new PointF(bounds.Right - 1, y), color, g);
        }

        public virtual void DrawLine(PointF from, PointF to, Color color, Graphics g)
        {
            using (Pen pen = new Pen(color))
                g.DrawLine(pen, from, to);
        }

        /// <summary>One 16-pixel icon a character: icoa for "★", ico for any other.</summary>
        public virtual void DrawStar(string stars, Icon ico, Icon icoa, RectangleF rect, Graphics g)
        {
            for (int i = 0; stars != null && i < stars.Length; i++)
                g.DrawIcon(stars[i] == '★' ? icoa : ico, new Rectangle((int)rect.X + i * 16, (int)(rect.Y + (rect.Height - 16) / 2), 16, 16));
        }
    }

    /// <summary>
    /// The market records of all codes. The StockInfo records, in the order they first come, are
    /// the code table that Next steps through.
    /// </summary>
    public static class StockDA
    {
        private static readonly Dictionary<StockCode, StockData> stocks = new Dictionary<StockCode, StockData>();
        private static readonly Dictionary<ExchangeType, MarketInfo> markets = new Dictionary<ExchangeType, MarketInfo>();
        private static readonly List<StockCode> table = new List<StockCode>();

        public static StockData Get(StockCode code)
        {
            lock (stocks)
            {
                StockData data;
                return stocks.TryGetValue(code, out data) ? data : null;
            }
        }

        public static MarketInfo Get(ExchangeType exchange)
        {
            lock (stocks)
            {
                MarketInfo market;
                return markets.TryGetValue(exchange, out market) ? market : new MarketInfo();
            }
        }

        public static void Set(ExchangeType exchange, MarketInfo market)
        {
            lock (stocks)
                markets[exchange] = market;
        }

        public static void Set<T>(StockCode code, T value)
        {
            lock (stocks)
            {
                StockData data;
                if (!stocks.TryGetValue(code, out data))
                    stocks[code] = data = new StockData();
                data.Set(value);
                if (value is StockInfo && !table.Contains(code))
                    table.Add(code);
            }
        }

        /// <summary>The code step places away in the code table, wrapping at either end.</summary>
        public static StockCode Next(StockCode code, int step)
        {
            lock (stocks)
            {
                if (table.Count == 0)
                    return code;
                int index = (table.IndexOf(code) + step) % table.Count;
                return table[index < 0 ? index + table.Count : index];
            }
        }
    }

    /// <summary>Stand-in for the user's watchlist: kept in memory, empty at start.</summary>
    public class UserDefineFactory
    {
        private static readonly UserDefineFactory instance = new UserDefineFactory();
        private readonly List<StockCode> codes = new List<StockCode>();

        public static event EventHandler Insert;

        public static UserDefineFactory GetInstance()
        {
            return instance;
        }

        public bool CheckStockCodeFromUserDefine(StockCode code)
        {
            return codes.Contains(code);
        }

        public void Add(StockCode code)
        {
            if (codes.Contains(code))
                return;
            codes.Add(code);
            if (Insert != null)
                Insert(this, EventArgs.Empty);
        }
    }

    public static class VersionUtility
    {
        /// <summary>The embedded resource of that name, such as the "star" and "stara" icons.</summary>
        public static T GetObject<T>(string name)
        {
            using (var stream = typeof(VersionUtility).Assembly.GetManifestResourceStream(name + ".ico"))
                return (T)(object)new Icon(stream);
        }
    }

    public static class Utilities
    {
        public delegate void Action();

        /// <summary>
        /// Runs work on a pool thread, then done, or onError with what work threw, on the
        /// control's thread. A control without a window gets neither.
        /// </summary>
        public static void ExecuteAsync(Action work, Action done, Action<Exception> onError, Control control)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                Exception error = null;
                try { work(); }
                catch (Exception ex) { error = ex; }
                if (control.IsHandleCreated)
                    control.BeginInvoke((MethodInvoker)delegate
                    {
                        if (error == null) done(); else onError(error);
                    });
            });
        }
    }
}
