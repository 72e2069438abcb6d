using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.MVC.EventBroker;
using BRITEZA.RENRILIN.Services;
using Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A Style that keeps each string it draws, with its colour.</summary>
class RecordingStyle : Style
{
    public readonly List<KeyValuePair<string, Color>> Drawn = new List<KeyValuePair<string, Color>>();

    public override void DrawString(string text, Color color, RectangleF rect, StringAlignment alignment, Font font, Graphics g)
    {
        Drawn.Add(new KeyValuePair<string, Color>(text, color));
        base.DrawString(text, color, rect, alignment, font, g);
    }
}

/// <summary>
/// The example's form on a quotes file of the test's own, shown, with what it paints recorded. The
/// market is closed in Quotes, so that no poll redraws the board behind a test's back.
/// </summary>
class Board : IDisposable
{
    public const string Quotes = @"
XSHG - MarketInfo Closed=true StockUpCount=612 StockDownCount=301 StockEqualCount=87
XSHG 600000 StockInfo Symbol=Bank PrevClosePx=10
XSHG 600000 QuoteInfo Star=2
XSHG 600000 SnapShot TradeTime=101530 LastPx=10.12 TotalBidQty=3000 TotalOfferQty=1000 WeightedAvgOfferPrice=10.14 Offers=10.13x120,10.14x340 Bids=10.12x150,10.11x250
XSHG 600000 Grade 31 2 1 0 0 0
XSHG 000001 StockInfo Symbol=Index InstrumentType=INDEX IsIndex=true IsTopIndex=true PrevClosePx=3050
XSHG 000001 IndexData CloseIndex=3080.5 HighIndex=3085.2 LowIndex=3041.7
CFFEX IF2612 StockInfo Symbol=Future PrevClosePx=3900
CFFEX IF2612 FutureSnapShot LastPrice=3912.4 TotalVolume=3000 TotalValue=3519000000 Offers=3912.6x15000,3912.8x7 Bids=3912.2x25000
";
    public readonly string Path = System.IO.Path.GetTempFileName();
    public readonly RecordingStyle Style = new RecordingStyle();
    public readonly BoardForm Form;

    /// <summary>Opens the board on Quotes followed by the extra lines; a later record of a code replaces an earlier one.</summary>
    public Board(string extra = "", int? dataLevel = null)
    {
        Write(extra);
        SignIn signIn = new SignIn(Path);
        if (dataLevel.HasValue)
            signIn.Identity.Right.DataLevel = dataLevel.Value;
        Form = new BoardForm(new QuoteFeed(Path), signIn, Style);
        Form.Show();
    }

    public void Write(string extra)
    {
        File.WriteAllText(Path, Quotes + extra);
    }

    /// <summary>Sends the view 设置证券代码, as the client's linkage does.</summary>
    public void SetStock(ExchangeType exchange, string id)
    {
        Form.View.SetStock(Form, new DataEventArgs<StockCode>(new StockCode(exchange, id)));
    }

    public IEnumerable<string> Texts
    {
        get { return Style.Drawn.Select(d => d.Key); }
    }

    /// <summary>Pumps the form's messages until the condition holds, for five seconds at the most.</summary>
    public bool WaitFor(Func<bool> condition, int milliseconds = 5000)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition() && watch.ElapsedMilliseconds < milliseconds)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(10);
        }
        return condition();
    }

    public bool Shows(string text)
    {
        return WaitFor(() => Texts.Contains(text));
    }

    /// <summary>What was drawn step strings after the last drawing of label: the value of its row.</summary>
    public string ValueOf(string label, int step = 1)
    {
        List<string> texts = Texts.ToList();
        int index = texts.LastIndexOf(label);
        return index < 0 || index + step >= texts.Count ? null : texts[index + step];
    }

    /// <summary>Lets the paints already asked for finish, then forgets what they drew.</summary>
    public void Settle()
    {
        WaitFor(() => false, 300);
        Style.Drawn.Clear();
    }

    /// <summary>Settles, then does what a user would, through the control's own handler.</summary>
    public void Raise(Control control, string handler, EventArgs e)
    {
        Settle();
        typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
    }

    public void Dispose()
    {
        Form.Dispose();
        File.Delete(Path);
    }
}
