/*
 * Each test opens a Board, which is the example form on a temporary quotes file made of
 * Board.Quotes plus any extra lines. It drives the form through SetStock, through handlers raised
 * as a user would, or through edits to the file. It then pumps messages until the recorded strings
 * show what is expected. ValueOf takes the string drawn right after a label, so these checks
 * depend on the view drawing each value just after its label.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Remoting;
using Xunit;

/// <summary>One test for each thing the board does, through the example's form.</summary>
public class FeatureTests
{
    [Fact]
    public void LoadingTheBoardDrawsTheDefaultStock()
    {
        using (Board board = new Board())
        {
            // The 600000 snapshot has TotalBidQty 3000 and TotalOfferQty 1000. The gap is 3000 -
            // 1000 = 2000 (委差), and the ratio is 2000 / (3000 + 1000) = 50.00% (委比).
            Assert.True(board.WaitFor(() => board.ValueOf("委比") == "50.00%"));
            Assert.Contains("Bank 600000 ", board.Texts);
            Assert.Equal("2000", board.ValueOf("委差"));
        }
    }

    /// <summary>
    /// 静态 is 0 and 标准 is 10, so the unpaid user's book ends at the fifth ask, while the standard
    /// level reaches the tenth and draws nothing past it.
    /// </summary>
    [Theory]
    [InlineData(UserDataLevel.静态, "卖五", "卖六")]
    [InlineData(UserDataLevel.标准, "卖十", null)]
    public void TheBookIsAsDeepAsTheDataLevelAllows(int level, string deepest, string beyond)
    {
        using (Board board = new Board("", level))
        {
            Assert.True(board.Shows(deepest));
            Assert.DoesNotContain(beyond, board.Texts);
            Assert.Contains("◆", board.Texts);
        }
    }

    [Fact]
    public void AnIndexShowsItsBoardWithTheMarketCounts()
    {
        using (Board board = new Board())
        {
            board.SetStock(ExchangeType.XSHG, "000001");
            // The index closes at 3080.5 on a previous close of 3050, so the change is 30.5 / 3050
            // = 1.00%. The rise count 612 comes from the XSHG MarketInfo record, not from the
            // code's own records.
            Assert.True(board.WaitFor(() => board.ValueOf("最新指数") == "3080.500"));
            Assert.Equal("1.00%", board.ValueOf("涨跌幅度"));
            Assert.Equal("612", board.ValueOf("上涨家数"));
        }
    }

    [Fact]
    public void AFutureShowsTheSnapshotOfTheBinaryReplyWithItsFirstLevelOnly()
    {
        using (Board board = new Board())
        {
            // CFFEX with a FutureSnapShot record makes the feed answer through Responsed with a
            // binary body instead of SnapShotResponsed, so this test covers the reply's encoding
            // and decoding.
            board.SetStock(ExchangeType.CFFEX, "IF2612");
            Assert.True(board.WaitFor(() => board.ValueOf("均价") == "3910.00"));
            Assert.Equal("3912.60", board.ValueOf("卖一"));
            // Sizes are shown in units of ten thousand, so 15000 is drawn as 1.5万 and 25000 as
            // 2.5万.
            Assert.Equal("1.5万", board.ValueOf("卖一", 2));
            Assert.Equal("2.5万", board.ValueOf("买一", 2));
            // The file gives a second ask at 3912.8, yet the second row shows "-", so only the
            // first level of a future's book is shown.
            Assert.Equal("-", board.ValueOf("卖二"));
        }
    }

    [Fact]
    public void APollShowsTheSizeChangesOfAnEditedBook()
    {
        // The extra line is read after Quotes' closed MarketInfo and replaces it, so the market is
        // open and the board keeps polling the file.
        using (Board board = new Board("XSHG - MarketInfo Closed=false"))
        {
            Assert.True(board.Shows("340"));
            board.Write("XSHG - MarketInfo Closed=false\nXSHG 600000 SnapShot TradeTime=101530 LastPx=10.12 Offers=10.13x120,10.14x400 Bids=10.12x100");
            // The 10.14 ask grows from 340 to 400 (+60) and the 10.12 bid shrinks from 150 to 100
            // (-50).
            Assert.True(board.Shows("+60"));
            Assert.Contains("-50", board.Texts);
        }
    }

    [Fact]
    public void PagingAndTheWheelStepThroughTheCodeTableAndOnlyTheyAnnounceTheChange()
    {
        using (Board board = new Board())
        {
            int announced = 0;
            board.Form.View.StockChanged += (sender, e) => announced++;
            // The code table follows the order in which StockInfo lines first appear: 600000,
            // 000001, IF2612. PageDown and a wheel delta of -120 each step one place forward, and
            // PageUp steps back.
            board.Raise(board.Form.View, "OnKeyDown", new KeyEventArgs(Keys.PageDown));
            Assert.Equal("XSHG 000001", board.Form.Text);
            board.Raise(board.Form.View, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
            Assert.Equal("CFFEX IF2612", board.Form.Text);
            board.Raise(board.Form.View, "OnKeyDown", new KeyEventArgs(Keys.PageUp));
            Assert.Equal(new StockCode(ExchangeType.XSHG, "000001"), board.Form.View.StockCode);

            // SetStock changes the code without raising StockChanged, so the count stays at 3 and
            // the title, which only StockChanged updates, still names 000001.
            board.SetStock(ExchangeType.XSHG, "600000");
            Assert.Equal(new StockCode(ExchangeType.XSHG, "600000"), board.Form.View.StockCode);
            Assert.Equal(3, announced);
            Assert.Equal("XSHG 000001", board.Form.Text);
        }
    }

    [Fact]
    public void HoveringOverTheStarsShowsTheRatingTable()
    {
        using (Board board = new Board())
        {
            object diagram = typeof(BRITEZA.RENRILIN.AddIns.SnapShotView).GetField("diagram", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board.Form.View);
            PropertyInfo starBounds = diagram.GetType().GetProperty("StarBounds");
            // StarBounds is read from the private diagram field and stays empty until a paint has
            // placed the stars, hence the wait.
            Assert.True(board.WaitFor(() => !((RectangleF)starBounds.GetValue(diagram)).IsEmpty));
            RectangleF stars = (RectangleF)starBounds.GetValue(diagram);

            board.Raise(board.Form.View, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, (int)stars.X + 4, (int)stars.Y + 4, 0));
            // 31 is the first count of the code's Grade line, and 120天 labels the longest period
            // row of the rating table.
            Assert.True(board.Shows("31"));
            Assert.Contains("120天", board.Texts);
        }
    }

    [Fact]
    public void AddingTheCodeToTheWatchlistRedrawsItsSymbolInOtherColor()
    {
        WeakReference closedView = AddToTheWatchlistAndClose();
        // Collecting, waiting for finalizers and collecting again frees anything that only
        // finalizers were keeping alive. If the view still lives after that, something outside the
        // disposed board, such as a handler left on the watchlist's static Insert event, still
        // holds it.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Assert.False(closedView.IsAlive);
    }

    /// <summary>Not inlined, so that nothing on the test's stack holds the closed board.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static WeakReference AddToTheWatchlistAndClose()
    {
        using (Board board = new Board())
        {
            Assert.True(board.Shows("Bank 600000 "));
            Assert.Equal(board.Style.VolumeColor, board.Style.Drawn.First(d => d.Key == "Bank 600000 ").Value);
            // The form has KeyPreview set, and its KeyDown handler adds the view's current code to
            // the watchlist when Insert is pressed. The symbol is then expected to be redrawn in
            // OtherColor instead of VolumeColor.
            board.Raise(board.Form, "OnKeyDown", new KeyEventArgs(Keys.Insert));
            Assert.True(board.WaitFor(() => board.Style.Drawn.Any(d => d.Key == "Bank 600000 " && d.Value == board.Style.OtherColor)));
            return new WeakReference(board.Form.View);
        }
    }
}
