/*
 * Xunit tests that feed text lines of exchange, code, message kind and field values into a Board,
 * then check what the form displays. WaitFor guards the first read after data arrives or after
 * SetStock, and later reads in the same test use ValueOf directly.
 */
using System.Windows.Forms;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Entity.Interface;
using Xunit;

/// <summary>The rules that the board's features rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Quantities above 10000 step to 万 and those from 1亿 up to 亿, so the total 10000 stays plain
    /// and 250000000 becomes 2.5亿. Book levels reach 万 at exactly 25000 but never 亿, which gives
    /// 10000.0万 for 100000000. Share counts step at exactly 10000 and 1亿.
    /// </summary>
    [Fact]
    public void QuantitiesStepTo万And亿WithTheTotalsStrictAndTheLevelsAndSharesInclusive()
    {
        using (Board board = new Board(
            "XSHG 600000 SnapShot LastPx=10 TotalOfferQty=10000 TotalBidQty=250000000 Offers=10.13x25000 Bids=10.12x100000000,10.11x15000\n" +
            "XSHG 600000 FinancialInfo OutStandingShares=10000 PublicFloatShareQty=100000000"))
        {
            Assert.True(board.WaitFor(() => board.ValueOf("总委卖", 2) == "10000"));
            Assert.Equal("2.5亿", board.ValueOf("总委买", 2));
            Assert.Equal("2.5万", board.ValueOf("卖一", 2));
            Assert.Equal("10000.0万", board.ValueOf("买一", 2));
            Assert.Equal("1.5万", board.ValueOf("买二", 2));
            Assert.Equal("1.0万", board.ValueOf("股本"));
            Assert.Equal("1.0亿", board.ValueOf("流通"));
        }
    }

    /// <summary>
    /// The snapshot carries only a trade time, so the ratio and price have no inputs. The index has
    /// a close but no open.
    /// </summary>
    [Fact]
    public void EmptyOrZeroValuesShowADash()
    {
        using (Board board = new Board("XSHG 600000 SnapShot TradeTime=101530\nXSHG 000001 IndexData CloseIndex=3080.5"))
        {
            Assert.True(board.WaitFor(() => board.ValueOf("委比") == "-"));
            Assert.Equal("-", board.ValueOf("现价"));
            Assert.Equal("-", board.ValueOf("市盈率"));
            board.SetStock(ExchangeType.XSHG, "000001");
            Assert.True(board.WaitFor(() => board.ValueOf("今日开盘") == "-"));
        }
    }

    /// <summary>
    /// With a previous close of zero, the index shows 0.00% for its change and range, while the
    /// futures contract shows a dash.
    /// </summary>
    [Fact]
    public void APreviousCloseOfZeroGivesNoPercentage()
    {
        using (Board board = new Board("XSHG 000001 StockInfo InstrumentType=INDEX IsIndex=true PrevClosePx=0\nCFFEX IF2612 StockInfo PrevClosePx=0"))
        {
            board.SetStock(ExchangeType.XSHG, "000001");
            Assert.True(board.WaitFor(() => board.ValueOf("涨跌幅度") == "0.00%"));
            Assert.Equal("0.00%", board.ValueOf("指数振幅"));
            board.SetStock(ExchangeType.CFFEX, "IF2612");
            Assert.True(board.WaitFor(() => board.ValueOf("幅度") == "-"));
        }
    }

    /// <summary>
    /// The second offer level goes from 340 to 400, and hiding and showing the view forces a
    /// redraw. The +60 difference must not appear.
    /// </summary>
    [Theory]
    [InlineData(true, 101530)]
    [InlineData(false, 91500)]
    public void NoSizeChangesWhileTheMarketIsClosedOrBefore0915(bool closed, int tradeTime)
    {
        // The level size is left open so each Board call can append its own quantity.
        string book = "XSHG - MarketInfo Closed=" + closed + "\nXSHG 600000 SnapShot LastPx=10.12 TradeTime=" + tradeTime + " Offers=10.13x120,10.14x";
        using (Board board = new Board(book + "340"))
        {
            Assert.True(board.Shows("340"));
            board.Write(book + "400");
            board.Form.View.Visible = false;
            board.Form.View.Visible = true;
            Assert.True(board.Shows("400"));
            Assert.DoesNotContain("+60", board.Texts);
        }
    }

    [Fact]
    public void AReplyForAnotherCodeIsIgnoredAndAnUnknownCodeGivesAnEmptyFrame()
    {
        using (Board board = new Board())
        {
            Assert.True(board.Shows("Bank 600000 "));
            board.Settle();
            board.Form.View.OnSnapShotResponsed(null, new ResponseEventArgs<StockCode>(new StockCode(ExchangeType.XSHG, "000001")));
            // The condition is never true, so this call only waits out its 300 limit.
            board.WaitFor(() => false, 300);
            Assert.Empty(board.Texts);

            board.SetStock(ExchangeType.XSHG, "999999");
            board.Form.View.OnSnapShotResponsed(null, new ResponseEventArgs<StockCode>(new StockCode(ExchangeType.XSHG, "999999")));
            board.WaitFor(() => false, 300);
            Assert.Empty(board.Texts);
        }
    }
}
