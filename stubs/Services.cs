// Stand-ins for the trading client's quote and sign-in services, which are not here: both read
// the quotes file (see README), one record a line: EXCHANGE ID KIND Name=Value ...
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Entity.Interface;
using BRITEZA.RENRILIN.Remoting;

namespace BRITEZA.RENRILIN.Services
{
    static class QuotesFile
    {
        /// <summary>The words of each record line; blank and # lines are skipped.</summary>
        public static IEnumerable<string[]> Read(string path)
        {
            return File.ReadAllLines(path)
                .Select(line => line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(words => words.Length >= 3 && !words[0].StartsWith("#"));
        }

        /// <summary>Sets the public field named by each Name=Value word after the third.</summary>
        public static object Fill(object record, string[] words)
        {
            foreach (string word in words.Skip(3))
            {
                string[] pair = word.Split(new[] { '=' }, 2);
                FieldInfo field = record.GetType().GetField(pair[0]);
                if (field == null || pair.Length < 2)
                    throw new FormatException("no member " + word + " in " + string.Join(" ", words));
                field.SetValue(record, Parse(field.FieldType, pair[1]));
            }
            return record;
        }

        private static object Parse(Type type, string text)
        {
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(SnapShot.OfferBid[]))
                return text.Split(',').Select(level =>
                {
                    string[] parts = level.Split('x');
                    return new SnapShot.OfferBid { Price = float.Parse(parts[0], CultureInfo.InvariantCulture), Size = int.Parse(parts[1]) };
                }).ToArray();
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Stand-in for the quote service: reads the quotes file anew at every request, so an edited
    /// file shows at the next poll.
    /// </summary>
    public class QuoteFeed : IStockQuote
    {
        private static readonly Type[] Records = { typeof(StockInfo), typeof(SnapShot), typeof(IndexData), typeof(FinancialInfo), typeof(QuoteInfo) };
        private readonly string path;

        public QuoteFeed(string path)
        {
            this.path = path;
        }

        /// <summary>topic://BRITEZA.RENRILIN.Interface/StockQuote/SnapShotResponsed</summary>
        public event EventHandler<ResponseEventArgs<StockCode>> SnapShotResponsed;

        /// <summary>topic://BRITEZA.RENRILIN.Interface/StockQuote/Responsed</summary>
        public event EventHandler<ResponseEventArgs<ResponseData>> Responsed;

        public void RequestSnapShot(ExchangeType exchange, string stockId)
        {
            FutureSnapShot future = null;
            foreach (string[] words in QuotesFile.Read(path))
            {
                ExchangeType recordExchange = (ExchangeType)Enum.Parse(typeof(ExchangeType), words[0]);
                Type type = Records.FirstOrDefault(t => t.Name == words[2]);
                if (words[2] == "MarketInfo")
                    StockDA.Set(recordExchange, (MarketInfo)QuotesFile.Fill(new MarketInfo(), words));
                else if (words[2] == "FutureSnapShot" && recordExchange == exchange && words[1] == stockId)
                    future = (FutureSnapShot)QuotesFile.Fill(new FutureSnapShot(), words);
                else if (type != null)
                {
                    object record = Activator.CreateInstance(type);
                    if (record is StockInfo)
                        ((StockInfo)record).StockId = words[1];
                    StockDA.Set(new StockCode(recordExchange, words[1]), QuotesFile.Fill(record, words));
                }
            }

            if (future != null && exchange == ExchangeType.CFFEX)
            {
                if (Responsed != null)
                    Responsed(this, new ResponseEventArgs<ResponseData>(new ResponseData { Command = FutureConstant.FutureSnapShot, Usable = true, Body = Write(exchange, stockId, future) }));
            }
            else if (SnapShotResponsed != null)
                SnapShotResponsed(this, new ResponseEventArgs<StockCode>(new StockCode(exchange, stockId)));
        }

        /// <summary>A one-record reply body in the layout that FutureSnapShot.Load reads.</summary>
        private static byte[] Write(ExchangeType exchange, string stockId, FutureSnapShot f)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(1);
            writer.Write((byte)exchange);
            writer.Write(Encoding.Unicode.GetBytes(stockId.PadRight(6).Substring(0, 6)));
            foreach (float value in new[] { f.LastPrice, f.OpenPx, f.HighPx, f.LowPx, f.TotalVolume, f.TotalValue, f.LastVolume, f.HoldVolume, f.TotalBuy, f.TotalSell })
                writer.Write(value);
            foreach (SnapShot.OfferBid[] levels in new[] { f.Offers ?? new SnapShot.OfferBid[0], f.Bids ?? new SnapShot.OfferBid[0] })
            {
                writer.Write(levels.Length);
                foreach (SnapShot.OfferBid level in levels)
                {
                    writer.Write(level.Price);
                    writer.Write(level.Size);
                }
            }
            return stream.ToArray();
        }
    }

    /// <summary>
    /// Stand-in for the sign-in service. The user is at the unpaid level 静态; only a caller of its
    /// own may set Identity.Right.DataLevel to another. The rating counts are the code's Grade
    /// lines in the quotes file, one a period (15, 30, 60, 90, 120 days).
    /// </summary>
    public class SignIn : IRemoting, IRemotingFactory, IInitialStaticInfo
    {
        private readonly string path;

        public SignIn(string path)
        {
            this.path = path;
            Identity = new Identity();
            Identity.Right.DataLevel = UserDataLevel.静态;
        }

        public Identity Identity { get; private set; }

        public IRemotingFactory RENRILINFactory
        {
            get { return this; }
        }

        public IInitialStaticInfo GetInitialStaticInfo()
        {
            return this;
        }

        public DataTable GetGradeDestribute(string stockId)
        {
            DataTable table = new DataTable();
            foreach (string column in new[] { "报告", "买入", "增持", "中性", "减持", "卖出" })
                table.Columns.Add(column, typeof(int));
            foreach (string[] words in QuotesFile.Read(path).Where(w => w[1] == stockId && w[2] == "Grade"))
                table.Rows.Add(words.Skip(3).Take(6).Select(int.Parse).Cast<object>().ToArray());
            return table;
        }
    }
}
