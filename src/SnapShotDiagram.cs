/*
 * Draws a text quote panel for one instrument onto a GDI+ surface: a header with name and code,
 * then rows of labelled figures in one or two columns. The caller sets icons with InitResx, the
 * instrument with StockCode, and the data, style, width and book depth with Init, then calls Draw
 * each time the picture is refreshed. Draw picks one of three layouts: index statistics, a fixed
 * five-level futures book, or a stock book of configurable depth followed by trade and financial
 * figures. The offer and bid fields keep the book from the previous draw between calls, so each
 * stock draw can show how much the size at a price has changed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Client.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// Holds the inputs given by Init and the book from the previous draw, and turns them into rows
    /// drawn through the Style helpers; all row positions derive from bounds and style.RowHeight.
    /// </summary>
    class SnapShotDiagram
    {
        /// <summary>
        /// Numerals used as book level labels, indexed by level minus one, so level 1 uses
        /// Symbols[0]; it holds ten characters, which caps the depth that can be labelled.
        /// </summary>
        const string Symbols = "一二三四五六七八九十";

        #region 成员

        /// <summary>
        /// Data source for every layout; Draw stops after the frame when it is null, and each
        /// layout pulls its typed parts from it with Get.
        /// </summary>
        StockData sd = null;
        Style style = null;
        RectangleF bounds = RectangleF.Empty;
        RectangleF starBounds = RectangleF.Empty;

        /// <summary>
        /// Supplies the up, down and flat counts shown only under a top index.
        /// </summary>
        MarketInfo mi;
        /// <summary>
        /// Offer and bid levels seen on the previous draw, used to work out the size change at each
        /// price. They start as five-element arrays and are replaced after each book section is
        /// drawn.
        /// </summary>
        SnapShot.OfferBid[] offer = new SnapShot.OfferBid[5];
        SnapShot.OfferBid[] bid = new SnapShot.OfferBid[5];

        /// <summary>
        /// Number of levels per side in the stock book; both loops, and with them the panel height,
        /// depend on it.
        /// </summary>
        int depth;
        /// <summary>
        /// Star icons handed to Style.DrawStar; stars are drawn only when both are set.
        /// </summary>
        Icon ico;
        Icon icoa;

        /// <summary>
        /// When true, the stock book skips the size-change figures while still drawing prices and
        /// sizes.
        /// </summary>
        bool close = false;
        public bool Close
        {
            get { return close; }
            set { close = value; }
        }

        /// <summary>
        /// Area covered by the stars on the last stock draw, or empty when none were drawn or Init
        /// has run since.
        /// </summary>
        public RectangleF StarBounds
        {
            get { return starBounds; }
        }

        /// <summary>
        /// Exchange and code of the shown instrument, independent of sd. Its exchange picks the
        /// futures layout and the three-decimal index rule, and it is checked against user-defined
        /// codes to colour the header.
        /// </summary>
        StockCode stockCode = new StockCode(ExchangeType.XSHG, "600000");
        public StockCode StockCode
        {
            get { return stockCode; }
            set { stockCode = value; }
        }

        /// <summary>
        /// Only stores the icons; call it before Draw for stars to appear, as DrawSnapShot checks
        /// both for null.
        /// </summary>
        public void InitResx(Icon ico, Icon icoa)
        {
            this.ico = ico;
            this.icoa = icoa;
        }

        #endregion

        #region

        /// <summary>
        /// Must run before Draw, which relies on style being set. Width is clamped to 220 through
        /// 400: a width of 150 becomes 220 and 500 becomes 400, while height and position are kept
        /// as given.
        /// </summary>
        public void Init(RectangleF bounds,
            Style style, MarketInfo mi, StockData sd, int depth)
        {
            this.style = style;
            this.mi = mi;
            this.sd = sd;
            this.bounds = bounds;

            if (this.bounds.Width < 220)
            {
                this.bounds.Width = 220;
            }
            else
            {
                if (this.bounds.Width > 400)
                {
                    this.bounds.Width = 400;
                }
            }

            this.depth = depth;
            // Clears the star area so a new instrument does not keep the previous one's clickable
            // stars until the next stock draw sets them.
            this.starBounds = RectangleF.Empty;
        }

        /// <summary>
        /// Always repaints the whole surface and frame first, so a null sd still leaves an empty
        /// framed panel. The layout choice is taken in order: an index by StockInfo.IsIndex, then a
        /// futures contract by the CFFEX exchange of StockCode, then the stock book.
        /// </summary>
        public void Draw(Graphics g)
        {
            g.Clear(style.BackColor);
            style.DrawRectangle(bounds, style.ForeColor, g);

            if (sd == null)
            {
                return;
            }

            // StockInfo from sd is passed to each layout, which uses its previous close as the
            // base for up or down colouring.
            StockInfo si = sd.Get<StockInfo>();

            if (si.IsIndex)
            {
                DrawIndex(g, si);
                return;
            }
            else
                if (stockCode.Exchange == ExchangeType.CFFEX)
                {
                    // Chosen by the StockCode property, not by sd, so StockCode must match the
                    // data given to Init for the right layout to show.
                    DrawFuture(g, si);
                    return;
                }
                else
                {
                    DrawSnapShot(g, si);
                }
        }

        #endregion

        /// <summary>
        /// Appends one star for each whole step below star, so 3 gives three stars and 2.5 also
        /// gives three (i runs 0, 1, 2). When star is zero or less the loop never runs and null is
        /// returned.
        /// </summary>
        private string GetStarString(float star)
        {
            string str = null;
            for (int i = 0; i < star; i++)
            {
                str += "★";
            }
            return str;
        }

        #region 指数

        /// <summary>
        /// Draws a single-column list for an index. Paired Y increments leave a blank row before
        /// each group, and a horizontal rule closes each group.
        /// </summary>
        private void DrawIndex(Graphics g, StockInfo si)
        {
            // Shanghai index instruments are shown with three decimals; everything else uses the
            // instrument's own decimals.
            int decimals = stockCode.Exchange == ExchangeType.XSHG && si.InstrumentType == InstrumentType.INDEX ? 3 : si.Decimals;
            IndexData id = sd.Get<IndexData>();

            int rowHeight = style.RowHeight;

            RectangleF rc3 = new RectangleF(bounds.X + 2, bounds.Y + 2, bounds.Width - 4, rowHeight);
            // Header shows the name and code centred; the colour marks whether the user-define
            // list holds the current StockCode.
            style.DrawString(sd.Get<StockInfo>().Symbol + "  " + sd.Get<StockInfo>().StockId, UserDefineFactory.GetInstance().CheckStockCodeFromUserDefine(stockCode) ? style.OtherColor : style.VolumeColor, rc3, StringAlignment.Center, g);
            rc3.Y += rowHeight;
            rc3.Y += rowHeight;

            style.DrawString("最新指数", style.TagColor, rc3, g);
            style.DrawString(string.Format("{0:F" + decimals + "}", id.CloseIndex), style.GetUpDownColor(id.CloseIndex - si.PrevClosePx), rc3, StringAlignment.Far, g);
            style.DrawHLine(rc3.Bottom, bounds, style.ForeColor, g);

            rc3.Y += rowHeight;
            rc3.Y += rowHeight;

            style.DrawString("指数涨跌", style.TagColor, rc3, g);
            // The change is forced to zero when IndexData is empty, so an index without data shows
            // 0 rather than minus the previous close.
            float valuePerShares = id.IsEmpty ? 0 : id.CloseIndex - si.PrevClosePx;
            style.DrawString(string.Format("{0:F" + decimals + "}", valuePerShares), style.GetUpDownColor(valuePerShares), rc3, StringAlignment.Far, g);
            rc3.Y += rowHeight;

            style.DrawString("涨跌幅度", style.TagColor, rc3, g);
            // Reuses the change as a percentage of the previous close, with zero for a
            // non-positive previous close to avoid a division by zero. For a previous close of
            // 3000 and a close of 3030 the change is 30, shown as 1.00%.
            valuePerShares = si.PrevClosePx <= 0 ? 0 : valuePerShares / si.PrevClosePx * 100;
            style.DrawString(string.Format("{0:F2}%", valuePerShares), style.GetUpDownColor(valuePerShares), rc3, StringAlignment.Far, g);
            rc3.Y += rowHeight;

            style.DrawString("指数振幅", style.TagColor, rc3, g);
            // Amplitude is the day's high minus low over the previous close, in percent; with a
            // high of 3050 and a low of 2990 against 3000 it shows 2.00%.
            valuePerShares = si.PrevClosePx <= 0 ? 0 : (id.HighIndex - id.LowIndex) / si.PrevClosePx * 100;
            style.DrawString(string.Format("{0:F2}%", valuePerShares), style.OtherColor, rc3, StringAlignment.Far, g);
            style.DrawHLine(rc3.Bottom, bounds, style.ForeColor, g);

            rc3.Y += rowHeight;
            rc3.Y += rowHeight;

            style.DrawString("总成交额", style.TagColor, rc3, g);
            // Turnover above 1e8 is shown in 亿 with no decimals, anything else in 万, so 2.5e9
            // shows 25亿 and 5e7 shows 5000万.
            style.DrawString(id.Turnover > 1e8 ?
                string.Format("{0:F0}亿", id.Turnover / 1e8) :
                string.Format("{0:F0}万", id.Turnover / 10000),
                 style.OtherColor, rc3, StringAlignment.Far, g);

            rc3.Y += rowHeight;
            style.DrawString("总成交量", style.TagColor, rc3, g);
            style.DrawString(string.Format("{0:F0}万手", id.TotalVolumeTraded / 1e6), style.OtherColor, rc3, StringAlignment.Far, g);

            style.DrawHLine(rc3.Bottom, bounds, style.ForeColor, g);

            rc3.Y += rowHeight;
            rc3.Y += rowHeight;

            style.DrawString("前日收盘", style.TagColor, rc3, g);
            style.DrawString(string.Format("{0:F" + decimals + "}", si.PrevClosePx), style.EqualColor, rc3, StringAlignment.Far, g);

            rc3.Y += rowHeight;
            style.DrawString("今日开盘", style.TagColor, rc3, g);
            // A zero open, high or low is treated as not yet available and shown as "-" in the
            // flat colour, rather than as a price below the previous close.
            if (id.OpenIndex == 0)
            {
                style.DrawString("-", style.EqualColor, rc3, StringAlignment.Far, g);
            }
            else
            {
                style.DrawString(string.Format("{0:F" + decimals + "}", id.OpenIndex), style.GetUpDownColor(id.OpenIndex - si.PrevClosePx), rc3, StringAlignment.Far, g);
            }

            rc3.Y += rowHeight;
            style.DrawString("今日最高", style.TagColor, rc3, g);
            if (id.HighIndex == 0)
            {
                style.DrawString("-", style.EqualColor, rc3, StringAlignment.Far, g);
            }
            else
            {
                style.DrawString(string.Format("{0:F" + decimals + "}", id.HighIndex), style.GetUpDownColor(id.HighIndex - si.PrevClosePx), rc3, StringAlignment.Far, g);
            }

            rc3.Y += rowHeight;
            style.DrawString("今日最低", style.TagColor, rc3, g);
            if (id.LowIndex == 0)
            {
                style.DrawString("-", style.EqualColor, rc3, StringAlignment.Far, g);
            }
            else
            {
                style.DrawString(string.Format("{0:F" + decimals + "}", id.LowIndex), style.GetUpDownColor(id.LowIndex - si.PrevClosePx), rc3, StringAlignment.Far, g);
            }

            style.DrawHLine(rc3.Bottom, bounds, style.ForeColor, g);

            // Only one row step here; the second step of the blank row is taken inside the branch,
            // so nothing is advanced when the counts are not drawn.
            rc3.Y += rowHeight;

            // Market breadth counts from MarketInfo are added only for a top index, so mi must be
            // set before drawing one.
            if (si.IsTopIndex)
            {
                rc3.Y += rowHeight;
                style.DrawString("上涨家数", style.TagColor, rc3, g);
                style.DrawString(string.Format("{0:F0}", mi.StockUpCount), style.UpColor, rc3, StringAlignment.Far, g);
                rc3.Y += rowHeight;
                style.DrawString("下跌家数", style.TagColor, rc3, g);
                style.DrawString(string.Format("{0:F0}", mi.StockDownCount), style.DownColor, rc3, StringAlignment.Far, g);
                rc3.Y += rowHeight;
                style.DrawString("平盘家数", style.TagColor, rc3, g);
                style.DrawString(string.Format("{0:F0}", mi.StockEqualCount), style.EqualColor, rc3, StringAlignment.Far, g);
            }
        }

        #endregion

        #region 快照

        /// <summary>
        /// Draws the stock book and the trade and financial figures below it. rc is the left half,
        /// rc2 the right half whose X is moved while the book is drawn, rc1 the right half kept
        /// fixed for markers and size changes, and rc3 the full width for header and shaded total
        /// rows.
        /// </summary>
        private void DrawSnapShot(Graphics g, StockInfo si)
        {
            // Same decimals rule as the index layout, so a Shanghai index routed here still shows
            // three decimals.
            int decimals = (stockCode.Exchange == ExchangeType.XSHG && si.InstrumentType == InstrumentType.INDEX) ? 3 : si.Decimals;

            SnapShot ss = sd.Get<SnapShot>();
            FinancialInfo fi = sd.Get<FinancialInfo>();

            int rowHeight = style.RowHeight;

            RectangleF rc3 = new RectangleF(bounds.X + 2, bounds.Y + 2, bounds.Width - 4, rowHeight);
            // Left and right halves meet at the centre with a gap of about two pixels; rc2 and rc1
            // start with the same rectangle but only rc2 is shifted later.
            RectangleF rc = new RectangleF(bounds.X + 2, bounds.Y + 2, bounds.Width / 2 - 1, rowHeight);
            RectangleF rc2 = new RectangleF(bounds.X + bounds.Width / 2 + 1, bounds.Y + 2, bounds.Width / 2 - 2, rowHeight);
            RectangleF rc1 = new RectangleF(bounds.X + bounds.Width / 2 + 1, bounds.Y + 2, bounds.Width / 2 - 2, rowHeight);

            string strSymbol = sd.Get<StockInfo>().Symbol + " " + sd.Get<StockInfo>().StockId + " ";
            style.DrawString(strSymbol, UserDefineFactory.GetInstance().CheckStockCodeFromUserDefine(stockCode) ? style.OtherColor : style.VolumeColor, rc3, StringAlignment.Near, g);
            
            // The stars start right after the header text, measured with the default font, plus a
            // four-pixel gap.
            float w = g.MeasureString(strSymbol, style.DefaultFont).Width;
            RectangleF rcs = new RectangleF(bounds.X + 4 + w, bounds.Y + 2, bounds.Width - 4, rowHeight);

            string strStar = GetStarString(sd.Get<QuoteInfo>().Star);
            // Stars are drawn only for A shares, B shares and funds, and only when both icons
            // exist.
            if (ico != null && icoa != null && (si.InstrumentType == InstrumentType.STOCK_A || si.InstrumentType == InstrumentType.STOCK_B || si.InstrumentType == InstrumentType.FUND))
            {
                style.DrawStar(strStar, ico, icoa, rcs, g);
                if (!string.IsNullOrEmpty(strStar))
                {
                    // The hit area assumes 16 pixels per star, so three stars give a 48-pixel wide
                    // area at the star row.
                    starBounds = new RectangleF(rcs.X, rcs.Y, strStar.Length * 16, rcs.Height);
                }
            }

            rc3.Y += rowHeight;
            rc.Y += rowHeight;
            rc2.Y += rowHeight;
            rc1.Y += rowHeight;

            // Set when a level's printed price matches the weighted average price; reset before
            // the bid side so each side decides its own markers.
            bool isOfferEqualWap = false;
            {
                style.DrawString("委比", style.TagColor, rc, g);
                // Bid total minus offer total, used both for the ratio and for the difference row;
                // a positive value colours both as up.
                float offerRate = ss.TotalBidQty - ss.TotalOfferQty;
                // The ratio is that difference over the sum of both totals, in percent, so bids of
                // 6000 and offers of 4000 give 20.00%. When both totals are zero "-" is shown
                // instead of dividing by zero.
                string data = (ss.TotalBidQty == 0) && (ss.TotalOfferQty == 0) ? "-" : string.Format("{0:F2}%", offerRate / (ss.TotalBidQty + ss.TotalOfferQty) * 100);
                style.DrawString(data, style.GetUpDownColor(offerRate), rc, StringAlignment.Far, style.DefaultNumberFont, g);

                style.DrawString("委差", style.TagColor, rc2, g);
                // Scaling compares the absolute value, so negative differences scale too: -25000
                // shows -2.5万, and 2.5e8 shows 2.5亿.
                if (Math.Abs(offerRate) > UnitAmend.HUNDRED_MILLION)
                {
                    data = offerRate == 0 ? "-" : string.Format("{0:F1}亿", offerRate / UnitAmend.HUNDRED_MILLION);
                }
                else
                {
                    if (Math.Abs(offerRate) > UnitAmend.TEN_THOUSAND)
                    {
                        data = offerRate == 0 ? "-" : string.Format("{0:F1}万", offerRate / UnitAmend.TEN_THOUSAND);
                    }
                    else
                    {
                        data = offerRate == 0 ? "-" : string.Format("{0:F0}", offerRate);
                    }
                }
                style.DrawString(data, style.GetUpDownColor(offerRate), rc2, StringAlignment.Far, style.DefaultNumberFont, g);
            }
            rc3.Y += rowHeight;
            rc.Y += rowHeight;
            rc2.Y += rowHeight;
            rc1.Y += rowHeight;

            {
                // The shaded full-width row sets the total offer apart from the level rows below
                // it.
                style.FillRectangle(rc3, style.ShadowColor, g);
                style.DrawRectangle(rc3, style.ForeColor, g);

                style.DrawString("总委卖", style.TagColor, rc, g);
                // A zero weighted average price shows "-"; any other value is coloured by its
                // distance from the previous close.
                string data = ss.WeightedAvgOfferPrice == 0 ? "-" : string.Format("{0:F" + decimals + "}", ss.WeightedAvgOfferPrice);
                style.DrawString(data, style.GetUpDownColor(ss.WeightedAvgOfferPrice - si.PrevClosePx), rc, StringAlignment.Far, style.DefaultNumberFont, g);

                // Totals above 1e8 use 亿 with one decimal, above 1e4 use 万, otherwise the raw
                // count, so 123456 shows 12.3万.
                if (ss.TotalOfferQty > UnitAmend.HUNDRED_MILLION)
                {
                    data = ss.TotalOfferQty == 0 ? "-" : string.Format("{0:F1}亿", ss.TotalOfferQty / UnitAmend.HUNDRED_MILLION);
                }
                else
                {
                    if (ss.TotalOfferQty > UnitAmend.TEN_THOUSAND)
                    {
                        data = ss.TotalOfferQty == 0 ? "-" : string.Format("{0:F1}万", ss.TotalOfferQty / UnitAmend.TEN_THOUSAND);
                    }
                    else
                    {
                        data = ss.TotalOfferQty == 0 ? "-" : string.Format("{0:F0}", ss.TotalOfferQty);

                    }
                }
                style.DrawString(data, style.OtherColor, rc2, StringAlignment.Far, style.DefaultNumberFont, g);

                // From here the book sizes are drawn 50 pixels further left, leaving the far end
                // of the right half free for the size change drawn in rc1.
                rc2.X -= 50;
            }

            {
                // Offers are drawn from level depth down to level 1, so the best offer sits just
                // above the divider and the best bid just below it. depth must not exceed the
                // length of Symbols (10), or the level labels index out of range.
                for (int i = depth - 1; i >= 0; i--)
                {
                    rc3.Y += rowHeight;
                    rc.Y += rowHeight;
                    rc2.Y += rowHeight;
                    rc1.Y += rowHeight;

                    style.DrawString("卖" + Symbols[i], style.TagColor, rc, g);
                    // A missing or short Offers array gives a "-" row rather than an exception.
                    // The row space is still used, so the layout height depends only on depth.
                    if (ss.Offers == null || ss.Offers.Length <= i)
                    {
                        style.DrawString("-", style.EqualColor, rc, StringAlignment.Far, g);
                        style.DrawString("-", style.VolumeColor, rc2, StringAlignment.Far, g);
                        continue;
                    }

                    // A zero price prints "-" but still gets a colour from zero minus the previous
                    // close.
                    string data = ss.Offers[i].Price == 0 ? "-" : string.Format("{0:F" + decimals + "}", ss.Offers[i].Price);
                    style.DrawString(data, style.GetUpDownColor(ss.Offers[i].Price - si.PrevClosePx), rc, StringAlignment.Far, style.DefaultNumberFont, g);
                    if (!ss.Offers[i].IsEmpty)
                    {
                        // Markers are compared on formatted text, so prices equal to the shown
                        // decimals count as a match. A ◆ marks the level whose price matches the
                        // weighted average; a ▲ is drawn on the deepest offer only when that price
                        // is still below the average, showing the average lies beyond the visible
                        // levels.
                        if (ss.WeightedAvgOfferPrice > 0)
                        {
                            if (data == string.Format("{0:F" + decimals + "}", ss.WeightedAvgOfferPrice))
                            {
                                rc2.X -= 20;
                                style.DrawString("◆", style.FlagColor, rc1, StringAlignment.Near, style.DefaultNumberFont, g);
                                rc2.X += 20;
                                isOfferEqualWap = true;
                            }
                            else if (!isOfferEqualWap && i == depth -1 && ss.Offers[i].Price < ss.WeightedAvgOfferPrice)
                            {
                                rc2.X -= 20;
                                style.DrawString("▲", style.FlagColor, rc1, StringAlignment.Near, style.DefaultNumberFont, g);
                                rc2.X += 20;
                            }
                        }
                    }

                    // Level sizes up to 10000 are printed raw, up to 1e8 in 万 with one decimal,
                    // and above that in 亿, so exactly 10000 shows 10000 and 25000 shows 2.5万.
                    if (ss.Offers[i].IsEmpty || ss.Offers[i].Size <= 100000000)
                    {
                        if (ss.Offers[i].IsEmpty || ss.Offers[i].Size <= 10000)
                        {
                            data = ss.Offers[i].IsEmpty ? "-" : string.Format("{0:F0}", ss.Offers[i].Size);
                        }
                        else
                        {
                            data = ss.Offers[i].IsEmpty ? "-" : string.Format("{0:F1}万", ss.Offers[i].Size / UnitAmend.TEN_THOUSAND);
                        }
                    }
                    else
                    {
                        data = ss.Offers[i].IsEmpty ? "-" : string.Format("{0:F1}亿", ss.Offers[i].Size / UnitAmend.HUNDRED_MILLION);
                    }
                    style.DrawString(data, style.VolumeColor, rc2, StringAlignment.Far, style.DefaultNumberFont, g);

                    // The size change is shown only for non-empty levels when close is false, and
                    // not while TradeTime is at or below 91500.
                    if (!ss.Offers[i].IsEmpty && !close)
                    {
                        if (ss.TradeTime <= 91500)
                        {
                            continue;
                        }

                        if (offer.Length == 0)
                        {
                            continue;
                        }

                        int incStep = 0;
                        bool isFind = false;
                        // Looks for the same price anywhere in the previous offers, not just at
                        // the same level, since prices move between levels. With 800 now at a
                        // price that held 500 last time, the change is 300 and "+300" is drawn in
                        // the up colour.
                        foreach (SnapShot.OfferBid obj in offer)
                        {
                            if (obj.Price == ss.Offers[i].Price)
                            {
                                incStep = ss.Offers[i].Size - obj.Size;
                                isFind = true;
                                break;
                            }
                        }
                        if (!isFind)
                            incStep = 0;

                        // A fall is printed with an explicit minus in the down colour; a zero
                        // change or a price absent last time draws nothing.
                        if (incStep < 0)
                        {
                            incStep = -1 * incStep;
                            style.DrawString("-" + incStep.ToString(), style.DownColor, rc1, StringAlignment.Far, style.DefaultNumberFont, g);
                        }
                        else
                            if (incStep > 0)
                            {
                                style.DrawString("+" + incStep.ToString(), style.UpColor, rc1, StringAlignment.Far, style.DefaultNumberFont, g);
                            }
                    }
                }
            }

            // The copy becomes the baseline for the next draw's comparison; when Offers is null
            // the previous baseline stays.
            if (ss.Offers != null)
                offer = (SnapShot.OfferBid[])ss.Offers.Clone();

            // A rule between offer and bid sides, so the best offer sits just above it and the
            // best bid just below.
            style.DrawHLine(rc.Bottom, bounds, style.ForeColor, g);

            isOfferEqualWap = false;
            // Bids run from level 1 downward, so the best bid is nearest the divider; the ◆ and ▼
            // rules mirror the offer side, with ▼ shown on the deepest bid when it is still above
            // the weighted average bid price and no earlier row matched.
            for (int i = 0; i < depth; i++)
            {
                rc3.Y += rowHeight;
                rc.Y += rowHeight;
                rc2.Y += rowHeight;
                rc1.Y += rowHeight;

                style.DrawString("买" + Symbols[i], style.TagColor, rc, g);
                if (ss.Bids == null || ss.Bids.Length <= i)
                {
                    style.DrawString("-", style.EqualColor, rc, StringAlignment.Far, g);
                    style.DrawString("-", style.VolumeColor, rc2, StringAlignment.Far, g);
                    continue;
                }

                string data = ss.Bids[i].Price == 0 ? "-" : string.Format("{0:F" + decimals + "}", ss.Bids[i].Price);
                style.DrawString(data, style.GetUpDownColor(ss.Bids[i].Price - si.PrevClosePx), rc, StringAlignment.Far, style.DefaultNumberFont, g);
                if (!ss.Bids[i].IsEmpty)
                {
                    if (ss.WeightedAvgBidPrice > 0)
                    {
                        if (data == string.Format("{0:F" + decimals + "}", ss.WeightedAvgBidPrice))
                        {
                            rc2.X -= 20;
                            style.DrawString("◆", style.FlagColor, rc1, StringAlignment.Near, style.DefaultNumberFont, g);
                            rc2.X += 20;
                            isOfferEqualWap = true;
                        }
                        else if (!isOfferEqualWap && i == depth -1 && ss.Bids[i].Price > ss.WeightedAvgBidPrice)
                        {
                            rc2.X -= 20;
                            style.DrawString("▼", style.FlagColor, rc1, StringAlignment.Near, style.DefaultNumberFont, g);
                            rc2.X += 20;
                        }
                    }
                }

                // Same size scaling as the offer rows.
                if (ss.Bids[i].IsEmpty || ss.Bids[i].Size <= 100000000)
                {
                    if (ss.Bids[i].IsEmpty || ss.Bids[i].Size <= 10000)
                    {
                        data = ss.Bids[i].IsEmpty ? "-" : string.Format("{0:F0}", ss.Bids[i].Size);
                    }
                    else
                    {
                        data = ss.Bids[i].IsEmpty ? "-" : string.Format("{0:F1}万", ss.Bids[i].Size / UnitAmend.TEN_THOUSAND);
                    }
                }
                else
                {
                    data = ss.Bids[i].IsEmpty ? "-" : string.Format("{0:F1}亿", ss.Bids[i].Size / UnitAmend.HUNDRED_MILLION);
                }
                style.DrawString(data, style.VolumeColor, rc2, StringAlignment.Far, style.DefaultNumberFont, g);

                // Same change rules as the offers, compared against the bid book from the previous
                // draw.
                if (!ss.Bids[i].IsEmpty && !close)
                {
                    if (ss.TradeTime <= 91500)
                    {
                        continue;
                    }

                    if (bid.Length == 0)
                    {
                        continue;
                    }

                    int incStep = 0;
                    bool isFind = false;
                    foreach (SnapShot.OfferBid obj in bid)
                    {
                        if (obj.Price == ss.Bids[i].Price)
                        {
                            incStep = ss.Bids[i].Size - obj.Size;
                            isFind = true;
                            break;
                        }
                    }
                    if (!isFind)
                        incStep = 0;

                    if (incStep < 0)
                    {
                        incStep = -1 * incStep;
                        style.DrawString("-" + incStep.ToString(), style.DownColor, rc1, StringAlignment.Far, style.DefaultNumberFont, g);
                    }
                    else
                        if (incStep > 0)
                        {
                            style.DrawString("+" + incStep.ToString(), style.UpColor, rc1, StringAlignment.Far, style.DefaultNumberFont, g);
                        }
                }
            }

            // Saves the bids as the next draw's baseline, keeping the old one when Bids is null.
            if (ss.Bids != null)
                bid = (SnapShot.OfferBid[])ss.Bids.Clone();

            // rc1 is not advanced here, since it is not used below the book.
            rc3.Y += rowHeight;
            rc.Y += rowHeight;
            rc2.Y += rowHeight;
            {
                style.FillRectangle(rc3, style.ShadowColor, g);
                style.DrawRectangle(rc3, style.ForeColor, g);

                style.DrawString("总委买", style.TagColor, rc, g);
                string data = ss.WeightedAvgBidPrice == 0 ? "-" : string.Format("{0:F" + decimals + "}", ss.WeightedAvgBidPrice);
                style.DrawString(data, style.GetUpDownColor(ss.WeightedAvgBidPrice - si.PrevClosePx), rc, StringAlignment.Far, style.DefaultNumberFont, g);

                if (ss.TotalBidQty > UnitAmend.HUNDRED_MILLION)
                {
                    data = ss.TotalBidQty == 0 ? "-" : string.Format("{0:F1}亿", ss.TotalBidQty / UnitAmend.HUNDRED_MILLION);
                }
                else
                {
                    if (ss.TotalBidQty > UnitAmend.TEN_THOUSAND)
                    {
                        data = ss.TotalBidQty == 0 ? "-" : string.Format("{0:F1}万", ss.TotalBidQty / UnitAmend.TEN_THOUSAND);
                    }
                    else
                    {
                        data = ss.TotalBidQty == 0 ? "-" : string.Format("{0:F0}", ss.TotalBidQty);
                    }
                }
                // The total bid quantity is drawn in the unshifted column to line up with the
                // total offer row, then rc2 goes back to the shifted position. The rc2.X += 50
                // before 现价 undoes the shift for good.
                rc2.X += 50;
                style.DrawString(data, style.OtherColor, rc2, StringAlignment.Far, style.DefaultNumberFont, g);
                rc2.X -= 50;
            }

            rc.Y += rowHeight;
            rc2.Y += rowHeight;

            // Restores rc2 to the centre so the two columns below line up with the header halves.
            rc2.X += 50;

            style.DrawString("现价", style.TagColor, rc, g);
            // An empty snapshot shows "-" for every trade figure in this block, while the colour
            // still comes from the raw values.
            string strData = ss.IsEmpty ? "-" : string.Format("{0:F" + decimals + "}", ss.LastPx);
            style.DrawString(strData, style.GetUpDownColor(ss.LastPx - si.PrevClosePx), rc, StringAlignment.Far, g);

            style.DrawString("今开", style.TagColor, rc2, g);
            strData = ss.IsEmpty ? "-" : string.Format("{0:F" + decimals + "}", ss.OpenPx);
            style.DrawString(strData, style.GetUpDownColor(ss.OpenPx - si.PrevClosePx), rc2, StringAlignment.Far, g);

            rc.Y += rowHeight;
            rc2.Y += rowHeight;

            style.DrawString("涨跌", style.TagColor, rc, g);
            // Change and change ratio come from the StockCalc helper on sd rather than from the
            // snapshot fields.
            float data1 = sd.StockCalc.GetUpDownRange();
            strData = ss.IsEmpty ? "-" : string.Format("{0:F" + decimals + "}", data1);
            style.DrawString(strData, style.GetUpDownColor(data1), rc, StringAlignment.Far, g);

            style.DrawString("最高", style.TagColor, rc2, g);
            strData = ss.IsEmpty ? "-" : string.Format("{0:F" + decimals + "}", ss.HighPx);
            style.DrawString(strData, style.GetUpDownColor(ss.HighPx - si.PrevClosePx), rc2, StringAlignment.Far, g);

            rc.Y += rowHeight;
            rc2.Y += rowHeight;

            style.DrawString("涨幅", style.TagColor, rc, g);
            // The ratio is multiplied by 100 before formatting, so a returned 0.0123 shows 1.23%.
            data1 = sd.StockCalc.GetUpDownRadio();
            strData = ss.IsEmpty ? "-" : string.Format("{0:F2}%", data1 * 100);
            style.DrawString(strData, style.GetUpDownColor(data1), rc, StringAlignment.Far, g);

            style.DrawString("最低", style.TagColor, rc2, g);
            strData = ss.IsEmpty ? "-" : string.Format("{0:F" + decimals + "}", ss.LowPx);
            style.DrawString(strData, style.GetUpDownColor(ss.LowPx - si.PrevClosePx), rc2, StringAlignment.Far, g);

            rc.Y += rowHeight;
            rc2.Y += rowHeight;

            style.DrawString("总手", style.TagColor, rc, g);
            if (ss.TotalVolumeTraded > UnitAmend.HUNDRED_MILLION)
            {
                strData = ss.IsEmpty ? "-" : string.Format("{0:F1}亿", ss.TotalVolumeTraded / UnitAmend.HUNDRED_MILLION);
            }
            else
            {
                if (ss.TotalVolumeTraded > UnitAmend.TEN_THOUSAND)
                {
                    strData = ss.IsEmpty ? "-" : string.Format("{0:F1}万", ss.TotalVolumeTraded / UnitAmend.TEN_THOUSAND);
                }
                else
                {
                    strData = ss.IsEmpty ? "-" : string.Format("{0:F0}", ss.TotalVolumeTraded);
                }
            }
            style.DrawString(strData, style.OtherColor, rc, StringAlignment.Far, g);

            style.DrawString("量比", style.TagColor, rc2, g);
            // The volume ratio uses the price decimals, so it shows three places for Shanghai
            // indexes and the instrument's decimals otherwise.
            strData = ss.IsEmpty ? "-" : string.Format("{0:F" + decimals + "}", ss.QRatio);
            style.DrawString(strData, style.OtherColor, rc2, StringAlignment.Far, g);

            rc.Y += rowHeight;
            rc2.Y += rowHeight;

            style.DrawString("外盘", style.TagColor, rc, g);
            // Outer and inner volume scale only to 万, never 亿, and are coloured up and down
            // regardless of value.
            if (ss.TotalBuy > UnitAmend.TEN_THOUSAND)
            {
                strData = ss.IsEmpty ? "-" : string.Format("{0:F1}万", ss.TotalBuy / UnitAmend.TEN_THOUSAND);
            }
            else
            {
                strData = ss.IsEmpty ? "-" : string.Format("{0:F0}", ss.TotalBuy);
            }
            style.DrawString(strData, style.UpColor, rc, StringAlignment.Far, g);

            style.DrawString("内盘", style.TagColor, rc2, g);
            if (ss.TotalSell > UnitAmend.TEN_THOUSAND)
            {
                strData = ss.IsEmpty ? "-" : string.Format("{0:F1}万", ss.TotalSell / UnitAmend.TEN_THOUSAND);
            }
            else
            {
                strData = ss.IsEmpty ? "-" : string.Format("{0:F0}", ss.TotalSell);
            }
            style.DrawString(strData, style.DownColor, rc2, StringAlignment.Far, g);

            {
                // The rule spans both columns starting at the left half; the extra two pixels
                // added next keep the following rows clear of it.
                style.DrawHLine(rc.Bottom + 1, new RectangleF(rc.X, rc.Y, rc.Width + rc2.Width, rc.Height), style.ForeColor, g);
            }

            rc.Y += rowHeight + 2;
            rc2.Y += rowHeight + 2;

            style.DrawString("换手", style.TagColor, rc, g);
            strData = ss.IsEmpty ? "-" : string.Format("{0:F2}%", sd.StockCalc.GetTurnOverRate() * 100);
            style.DrawString(strData, style.OtherColor, rc, StringAlignment.Far, g);

            style.DrawString("股本", style.TagColor, rc2, g);
            // Share counts use at-least comparisons, so exactly 1e8 shares shows 1.0亿, and a count
            // of zero or less shows "-".
            if (fi.OutStandingShares >= UnitAmend.HUNDRED_MILLION)
            {
                strData = fi.OutStandingShares <= 0 ? "-" : string.Format("{0:F1}亿", fi.OutStandingShares / UnitAmend.HUNDRED_MILLION);
            }
            else
            {
                if (fi.OutStandingShares >= UnitAmend.TEN_THOUSAND)
                {
                    strData = fi.OutStandingShares <= 0 ? "-" : string.Format("{0:F1}万", fi.OutStandingShares / UnitAmend.TEN_THOUSAND);
                }
                else
                {
                    strData = fi.OutStandingShares <= 0 ? "-" : fi.OutStandingShares.ToString("F0");
                }
            }
            style.DrawString(strData, style.OtherColor, rc2, StringAlignment.Far, g);

            rc.Y += rowHeight;
            rc2.Y += rowHeight;

            style.DrawString("收益", style.TagColor, rc, g);
            // Earnings and net assets per share are printed without an empty check, using the
            // price decimals.
            strData = string.Format("{0:F" + decimals + "}", fi.EarningPerShare);
            style.DrawString(strData, style.OtherColor, rc, StringAlignment.Far, g);

            style.DrawString("流通", style.TagColor, rc2, g);
            if (fi.PublicFloatShareQty >= UnitAmend.HUNDRED_MILLION)
            {
                strData = fi.PublicFloatShareQty <= 0 ? "-" : string.Format("{0:F1}亿", fi.PublicFloatShareQty / UnitAmend.HUNDRED_MILLION);
            }
            else
            {
                if (fi.PublicFloatShareQty >= UnitAmend.TEN_THOUSAND)
                {
                    strData = fi.PublicFloatShareQty <= 0 ? "-" : string.Format("{0:F1}万", fi.PublicFloatShareQty / UnitAmend.TEN_THOUSAND);
                }
                else
                {
                    strData = fi.PublicFloatShareQty <= 0 ? "-" : fi.PublicFloatShareQty.ToString("F0");
                }
            }
            style.DrawString(strData, style.OtherColor, rc2, StringAlignment.Far, g);

            rc.Y += rowHeight;
            rc2.Y += rowHeight;

            style.DrawString("净资产", style.TagColor, rc, g);
            strData = string.Format("{0:F" + decimals + "}", fi.AvgValuePerShare);
            style.DrawString(strData, style.OtherColor, rc, StringAlignment.Far, g);

            style.DrawString("市盈率", style.TagColor, rc2, g);
            // The P/E ratio is shown as a whole number only when positive; an empty snapshot or a
            // non-positive ratio shows "-".
            data1 = ss.IsEmpty ? 0 : sd.StockCalc.GetPERadio();
            if (data1 > 0)
            {
                strData = string.Format("{0:F0}", data1);
            }
            else
            {
                strData = "-";
            }
            style.DrawString(strData, style.OtherColor, rc2, StringAlignment.Far, g);
        }

        #endregion

        #region

        /// <summary>
        /// Draws a futures panel: a centred header, a five-level book and two columns of contract
        /// statistics. It always uses five levels and two decimals, ignoring depth and the
        /// instrument's decimals.
        /// </summary>
        private void DrawFuture(Graphics g, StockInfo si)
        {
            // With this set, only level 1 of each side is filled and levels 2 to 5 show "-", while
            // all five rows are still laid out.
            bool firstLevelOnly = true;
            int decimals = 2;
            float data = 0;
            string strData = string.Empty;


            // Reads a FutureSnapShot rather than the stock SnapShot, so the book and statistics
            // come from the futures data in sd.
            FutureSnapShot ss = sd.Get<FutureSnapShot>();

            int rowHeight = style.RowHeight;
            RectangleF rc3 = new RectangleF(bounds.X + 2, bounds.Y + 2, bounds.Width - 4, rowHeight);
            RectangleF rc = new RectangleF(bounds.X + 2, bounds.Y + 2, bounds.Width / 2 - 1, rowHeight);
            RectangleF rc2 = new RectangleF(bounds.X + bounds.Width / 2 + 1, bounds.Y + 2, bounds.Width / 2 - 2, rowHeight);
            RectangleF rc1 = new RectangleF(bounds.X + bounds.Width / 2 + 1, bounds.Y + 2, bounds.Width / 2 - 2, rowHeight);

            string strSymbol = sd.Get<StockInfo>().Symbol + " " + sd.Get<StockInfo>().StockId + " ";
            style.DrawString(strSymbol, UserDefineFactory.GetInstance().CheckStockCodeFromUserDefine(stockCode) ? style.OtherColor : style.VolumeColor, rc3, StringAlignment.Center, g);
            style.DrawHLine(rc3.Bottom + 1, rc3, style.ForeColor, g);

            // The level sizes are shifted 50 left for the book, and the rc2.X += 50 before 最新
            // restores the column for the statistics.
            rc2.X -= 50;
            // Offers go from level 5 down to 1 so the best offer lies next to the divider; there
            // are no weighted average markers or size changes in this layout.
            for (int i = 4; i >= 0; i--)
            {
                rc3.Y += rowHeight;
                rc.Y += rowHeight;
                rc2.Y += rowHeight;
                rc1.Y += rowHeight;

                style.DrawString("卖" + Symbols[i], style.TagColor, rc, g);
                // Short or missing books and the level limit share one branch, each giving a "-"
                // row.
                if (ss.Offers == null || ss.Offers.Length <= i || firstLevelOnly && i > 0)
                {
                    style.DrawString("-", style.EqualColor, rc, StringAlignment.Far, g);
                    style.DrawString("-", style.VolumeColor, rc2, StringAlignment.Far, g);
                    continue;
                }
                else
                {
                   
                    strData = ss.Offers[i].Price == 0 ? "-" : string.Format("{0:F" + decimals + "}", ss.Offers[i].Price);
                    style.DrawString(strData, style.GetUpDownColor(ss.Offers[i].Price - si.PrevClosePx), rc, StringAlignment.Far, style.DefaultNumberFont, g);

                    if (ss.Offers[i].IsEmpty || ss.Offers[i].Size <= 100000000)
                    {
                        if (ss.Offers[i].IsEmpty || ss.Offers[i].Size <= 10000)
                        {
                            strData = ss.Offers[i].IsEmpty ? "-" : string.Format("{0:F0}", ss.Offers[i].Size);
                        }
                        else
                        {
                            strData = ss.Offers[i].IsEmpty ? "-" : string.Format("{0:F1}万", ss.Offers[i].Size / UnitAmend.TEN_THOUSAND);
                        }
                    }
                    else
                    {
                        strData = ss.Offers[i].IsEmpty ? "-" : string.Format("{0:F1}亿", ss.Offers[i].Size / UnitAmend.HUNDRED_MILLION);
                    }
                    style.DrawString(strData, style.VolumeColor, rc2, StringAlignment.Far, style.DefaultNumberFont, g);
                }
            }

            // The futures book is copied into the same offer and bid fields that the stock book
            // uses for its change column.
            if (ss.Offers != null)
                offer = (SnapShot.OfferBid[])ss.Offers.Clone();

            style.DrawHLine(rc.Bottom, bounds, style.ForeColor, g);

            // Bids run from level 1 down to 5, mirroring the offers, and fall through to the next
            // level rather than using continue.
            for (int i = 0; i < 5; i++)
            {
                rc3.Y += rowHeight;
                rc.Y += rowHeight;
                rc2.Y += rowHeight;
                rc1.Y += rowHeight;

                style.DrawString("买" + Symbols[i], style.TagColor, rc, g);
                if (ss.Bids == null || ss.Bids.Length <= i || firstLevelOnly && i > 0)
                {
                    style.DrawString("-", style.EqualColor, rc, StringAlignment.Far, g);
                    style.DrawString("-", style.VolumeColor, rc2, StringAlignment.Far, g);
                }
                else
                {
                    strData = ss.Bids[i].Price == 0 ? "-" : string.Format("{0:F" + decimals + "}", ss.Bids[i].Price);
                    style.DrawString(strData, style.GetUpDownColor(ss.Bids[i].Price - si.PrevClosePx), rc, StringAlignment.Far, style.DefaultNumberFont, g);

                    if (ss.Bids[i].IsEmpty || ss.Bids[i].Size <= 100000000)
                    {
                        if (ss.Bids[i].IsEmpty || ss.Bids[i].Size <= 10000)
                        {
                            strData = ss.Bids[i].IsEmpty ? "-" : string.Format("{0:F0}", ss.Bids[i].Size);
                        }
                        else
                        {
                            strData = ss.Bids[i].IsEmpty ? "-" : string.Format("{0:F1}万", ss.Bids[i].Size / UnitAmend.TEN_THOUSAND);
                        }
                    }
                    else
                    {
                        strData = ss.Bids[i].IsEmpty ? "-" : string.Format("{0:F1}亿", ss.Bids[i].Size / UnitAmend.HUNDRED_MILLION);
                    }
                    style.DrawString(strData, style.VolumeColor, rc2, StringAlignment.Far, style.DefaultNumberFont, g);
                }
            }

            if (ss.Bids != null)
                bid = (SnapShot.OfferBid[])ss.Bids.Clone();

            style.DrawHLine(rc.Bottom, bounds, style.ForeColor, g);

            // Five pixels of space separate the book from the statistics.
            rc.Y += rowHeight + 5;
            rc2.Y += rowHeight + 5;

            rc2.X += 50;

            style.DrawString("最新", style.TagColor, rc, g);
            strData = ss.IsEmpty ? "-" : string.Format("{0:F" + decimals + "}", ss.LastPrice);
            style.DrawString(strData, style.GetUpDownColor(ss.LastPrice - si.PrevClosePx), rc, StringAlignment.Far, g);

            style.DrawString("均价", style.TagColor, rc2, g);
            // The average is computed and printed only when volume and value are both positive, so
            // an empty or untraded contract shows "-" with no division by zero.
            data = (ss.IsEmpty || ss.TotalVolume <= 0 || ss.TotalValue <= 0) ? 0 : ss.TotalValue / ss.TotalVolume / 300;
            strData = (ss.IsEmpty || ss.TotalVolume <= 0 || ss.TotalValue <= 0) ? "-" : string.Format("{0:F" + decimals + "}", data);
            style.DrawString(strData, style.GetUpDownColor(data - si.PrevClosePx), rc2, StringAlignment.Far, g);

            rc.Y += rowHeight;
            rc2.Y += rowHeight;

            style.DrawString("涨跌", style.TagColor, rc, g);
            // Change against PrevClosePx, shown under 昨结 on the right; 幅度 below divides it by the
            // same base.
            data = ss.LastPrice - si.PrevClosePx;
            strData = ss.IsEmpty ? "-" : string.Format("{0:F" + decimals + "}", data);
            style.DrawString(strData, style.GetUpDownColor(data), rc, StringAlignment.Far, g);

            style.DrawString("昨结", style.TagColor, rc2, g);
            strData = ss.IsEmpty ? "-" : string.Format("{0:F" + decimals + "}", si.PrevClosePx);
            // The subtraction is always zero, so 昨结 is always drawn in the flat colour.
            style.DrawString(strData, style.GetUpDownColor(si.PrevClosePx - si.PrevClosePx), rc2, StringAlignment.Far, g);

            rc.Y += rowHeight;
            rc2.Y += rowHeight;

            style.DrawString("幅度", style.TagColor, rc, g);
            data = ss.LastPrice - si.PrevClosePx;
            // A non-positive previous close shows "-" to avoid dividing by zero; a last price of
            // 3030 against 3000 shows 1.00%.
            strData = (ss.IsEmpty || si.PrevClosePx <= 0) ? "-" : string.Format("{0:F2}%", data / si.PrevClosePx * 100);
            style.DrawString(strData, style.GetUpDownColor(data), rc, StringAlignment.Far, g);

            style.DrawString("开盘", style.TagColor, rc2, g);
            strData = ss.IsEmpty ? "-" : string.Format("{0:F" + decimals + "}", ss.OpenPx);
            style.DrawString(strData, style.GetUpDownColor(ss.OpenPx - si.PrevClosePx), rc2, StringAlignment.Far, g);

            rc.Y += rowHeight;
            rc2.Y += rowHeight;

            style.DrawString("总手", style.TagColor, rc, g);
            if (ss.TotalVolume > UnitAmend.HUNDRED_MILLION)
            {
                strData = ss.IsEmpty ? "-" : string.Format("{0:F1}亿", ss.TotalVolume / UnitAmend.HUNDRED_MILLION);
            }
            else
            {
                if (ss.TotalVolume > UnitAmend.TEN_THOUSAND)
                {
                    strData = ss.IsEmpty ? "-" : string.Format("{0:F1}万", ss.TotalVolume / UnitAmend.TEN_THOUSAND);
                }
                else
                {
                    strData = ss.IsEmpty ? "-" : string.Format("{0:F0}", ss.TotalVolume);
                }
            }
            style.DrawString(strData, style.OtherColor, rc, StringAlignment.Far, g);

            style.DrawString("最高", style.TagColor, rc2, g);
            strData = ss.IsEmpty ? "-" : string.Format("{0:F" + decimals + "}", ss.HighPx);
            style.DrawString(strData, style.GetUpDownColor(ss.HighPx - si.PrevClosePx), rc2, StringAlignment.Far, g);

            rc.Y += rowHeight;
            rc2.Y += rowHeight;

            style.DrawString("现手", style.TagColor, rc, g);
            if (ss.LastVolume > UnitAmend.HUNDRED_MILLION)
            {
                strData = ss.IsEmpty ? "-" : string.Format("{0:F1}亿", ss.LastVolume / UnitAmend.HUNDRED_MILLION);
            }
            else
            {
                if (ss.LastVolume > UnitAmend.TEN_THOUSAND)
                {
                    strData = ss.IsEmpty ? "-" : string.Format("{0:F1}万", ss.LastVolume / UnitAmend.TEN_THOUSAND);
                }
                else
                {
                    strData = ss.IsEmpty ? "-" : string.Format("{0:F0}", ss.LastVolume);
                }
            }
            style.DrawString(strData, style.OtherColor, rc, StringAlignment.Far, g);

            style.DrawString("最低", style.TagColor, rc2, g);
            strData = ss.IsEmpty ? "-" : string.Format("{0:F" + decimals + "}", ss.LowPx);
            style.DrawString(strData, style.GetUpDownColor(ss.LowPx - si.PrevClosePx), rc2, StringAlignment.Far, g);

            rc.Y += rowHeight;
            rc2.Y += rowHeight;

            style.DrawString("持仓", style.TagColor, rc, g);
            if (ss.HoldVolume > UnitAmend.HUNDRED_MILLION)
            {
                strData = ss.IsEmpty ? "-" : string.Format("{0:F1}亿", ss.HoldVolume / UnitAmend.HUNDRED_MILLION);
            }
            else
            {
                if (ss.HoldVolume > UnitAmend.TEN_THOUSAND)
                {
                    strData = ss.IsEmpty ? "-" : string.Format("{0:F1}万", ss.HoldVolume / UnitAmend.TEN_THOUSAND);
                }
                else
                {
                    strData = ss.IsEmpty ? "-" : string.Format("{0:F0}", ss.HoldVolume);
                }
            }
            style.DrawString(strData, style.OtherColor, rc, StringAlignment.Far, g);

            style.DrawString("仓差", style.TagColor, rc2, g);
            // 仓差 is hold volume minus si.Premium. The thresholds test the signed difference, so a
            // negative difference is always printed unscaled, for example -25000 rather than
            // -2.5万.
            if (ss.HoldVolume - si.Premium > UnitAmend.HUNDRED_MILLION)
            {
                strData = ss.IsEmpty ? "-" : string.Format("{0:F1}亿", (ss.HoldVolume - si.Premium) / UnitAmend.HUNDRED_MILLION);
            }
            else
            {
                if (ss.HoldVolume - si.Premium > UnitAmend.TEN_THOUSAND)
                {
                    strData = ss.IsEmpty ? "-" : string.Format("{0:F1}万", (ss.HoldVolume - si.Premium) / UnitAmend.TEN_THOUSAND);
                }
                else
                {
                    strData = ss.IsEmpty ? "-" : string.Format("{0:F0}", ss.HoldVolume - si.Premium);
                }
            }
            style.DrawString(strData, style.OtherColor, rc2, StringAlignment.Far, g);

            rc.Y += rowHeight;
            rc2.Y += rowHeight;

            // Unlike the stock layout, futures outer and inner volume scale to 亿 as well and use
            // the neutral colour.
            style.DrawString("外盘", style.TagColor, rc, g);
            if (ss.TotalBuy > UnitAmend.HUNDRED_MILLION)
            {
                strData = ss.IsEmpty ? "-" : string.Format("{0:F1}亿", ss.TotalBuy / UnitAmend.HUNDRED_MILLION);
            }
            else
            {
                if (ss.TotalBuy > UnitAmend.TEN_THOUSAND)
                {
                    strData = ss.IsEmpty ? "-" : string.Format("{0:F1}万", ss.TotalBuy / UnitAmend.TEN_THOUSAND);
                }
                else
                {
                    strData = ss.IsEmpty ? "-" : string.Format("{0:F0}", ss.TotalBuy);
                }
            }
            style.DrawString(strData, style.OtherColor, rc, StringAlignment.Far, g);

            style.DrawString("内盘", style.TagColor, rc2, g);
            if (ss.TotalSell > UnitAmend.HUNDRED_MILLION)
            {
                strData = ss.IsEmpty ? "-" : string.Format("{0:F1}亿", ss.TotalSell / UnitAmend.HUNDRED_MILLION);
            }
            else
            {
                if (ss.TotalSell > UnitAmend.TEN_THOUSAND)
                {
                    strData = ss.IsEmpty ? "-" : string.Format("{0:F1}万", ss.TotalSell / UnitAmend.TEN_THOUSAND);
                }
                else
                {
                    strData = ss.IsEmpty ? "-" : string.Format("{0:F0}", ss.TotalSell);
                }
            }
            style.DrawString(strData, style.OtherColor, rc2, StringAlignment.Far, g);
        }

        #endregion


    }
}
