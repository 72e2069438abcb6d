using System;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.AddIns;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.MVC.EventBroker;
using BRITEZA.RENRILIN.Services;

namespace Example
{
    /// <summary>
    /// Does the trading client's part for one quote board: hands the view its services, joins the
    /// feed's replies to it, sends it codes typed as "EXCHANGE ID" and shows the code it changes to.
    /// </summary>
    public class BoardForm : Form, IAddInContainer
    {
        public readonly SnapShotView View = new SnapShotView();

        public BoardForm(QuoteFeed feed, SignIn signIn, Style style)
        {
            View.AddInContainer = this;
            View.Remoting = signIn;
            View.StockQuote = feed;
            View.Style = style;
            feed.SnapShotResponsed += View.OnSnapShotResponsed;
            feed.Responsed += View.OnResponsed;
            View.StockChanged += (sender, e) => ShowCode(e.Data);

            TextBox codeBox = new TextBox { Dock = DockStyle.Top };
            codeBox.KeyDown += (sender, e) =>
            {
                string[] words = codeBox.Text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                ExchangeType exchange;
                if (e.KeyCode == Keys.Enter && words.Length == 2 && Enum.TryParse(words[0], out exchange) && Enum.IsDefined(typeof(ExchangeType), exchange))
                    View.SetStock(this, new DataEventArgs<StockCode>(new StockCode(exchange, words[1])));
            };
            KeyPreview = true;
            KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Insert)
                    UserDefineFactory.GetInstance().Add(View.StockCode);
            };

            View.Dock = DockStyle.Fill;
            Controls.Add(View);
            Controls.Add(codeBox);
            ClientSize = new System.Drawing.Size(320, 640);
            ActiveControl = View;
            ShowCode(View.StockCode);
        }

        private void ShowCode(StockCode code)
        {
            // ShangHai is another name of XSHG; the title keeps the code's own name.
            Text = (code.Exchange == ExchangeType.XSHG ? "XSHG" : code.Exchange.ToString()) + " " + code.StockId;
        }

        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new BoardForm(new QuoteFeed(args[0]), new SignIn(args[0]), new Style()));
        }
    }
}
