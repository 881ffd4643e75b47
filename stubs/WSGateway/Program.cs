// Stands in for the WSGateway risk web services (the remote risk-analytics server IxlaBex talks to),
// which can't be had here: a small SOAP 1.2 / WS-Addressing server on this machine answering the
// operations IxlaBex calls, in the message shapes of its proxies, from what it receives. It keeps
// uploaded portfolios in memory, counts the positions of uploaded RML (the children of <positions>,
// and <holding> elements), finishes every asynchronous call at once, and returns a small result
// document for analyses, enrichment and managed queries. A call it cannot answer gets a SOAP fault.
//   mono WSGateway.exe [base address]    default http://127.0.0.1:8790/ondemand/soap/ ; stop it with Ctrl+C
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace WSGateway
{
    public static class Program
    {
        private static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
        private static readonly XNamespace Wsa = "http://www.w3.org/2005/08/addressing";

        // Portfolio id -> as-of date -> position count.
        private static readonly Dictionary<string, SortedDictionary<string, int>> Portfolios = new Dictionary<string, SortedDictionary<string, int>>();

        // Poll id -> the answer of the asynchronous call it stands for.
        private static readonly Dictionary<string, XElement> Finished = new Dictionary<string, XElement>();

        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "http://127.0.0.1:8790/ondemand/soap/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            Console.WriteLine("WSGateway stand-in listening on " + address);

            while (true)
            {
                // Requests are answered one at a time on this thread, so a second client waits
                // until the first reply is written.
                Answer(listener.GetContext());
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            XElement envelope = XDocument.Load(context.Request.InputStream).Root;
            XElement header = envelope.Element(Soap + "Header");
            XElement body = envelope.Element(Soap + "Body").Elements().FirstOrDefault();

            // The action reads urn:RiskMetricsWS:1.0:<Service>:<Operation>.
            string[] action = ((string)header.Element(Wsa + "Action")).Split(':');
            string service = action[3];
            string operation = action[4];
            XNamespace ns = "http://ondemand.riskmetrics.com/WSGateway/" + service + "/1.0/wsdl";
            string replyAction = ns.NamespaceName + "/" + (service == "RiskAnalysis" ? "RiskAnalysisPortype" : service + "PortType") + "/" + operation + "Response";
            Console.WriteLine(service + "." + operation);

            XElement answer;
            try
            {
                answer = Operate(operation, body, ns);
                context.Response.StatusCode = 200;
            }
            catch (Exception e)
            {
                Console.WriteLine("  fault: " + e.Message);
                replyAction = "http://www.w3.org/2005/08/addressing/soap/fault";
                answer = new XElement(Soap + "Fault",
                    new XElement(Soap + "Code", new XElement(Soap + "Value", "s:Receiver")),
                    new XElement(Soap + "Reason", new XElement(Soap + "Text", new XAttribute(XNamespace.Xml + "lang", "en"), e.Message)));
                context.Response.StatusCode = 500;
            }

            XElement reply = new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", Soap.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "a", Wsa.NamespaceName),
                new XElement(Soap + "Header",
                    new XElement(Wsa + "Action", replyAction),
                    new XElement(Wsa + "RelatesTo", (string)header.Element(Wsa + "MessageID"))),
                new XElement(Soap + "Body", answer));
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "application/soap+xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static XElement Operate(string operation, XElement body, XNamespace ns)
        {
            // Async<Op> runs <Op> at once and keeps its answer for Async<Op>Result.
            if (operation.StartsWith("Async") && operation.EndsWith("Result"))
            {
                XElement done;
                if (!Finished.TryGetValue(body.Value, out done))
                {
                    throw new InvalidOperationException("Unknown poll id " + body.Value);
                }
                return done;
            }
            if (operation.StartsWith("Async"))
            {
                string pollId = Guid.NewGuid().ToString();
                // The work is done before the poll id is returned, so Poll says true for every id
                // this server has handed out, and the answer stays for repeated Result calls.
                Finished[pollId] = Operate(operation.Substring("Async".Length), body, ns);
                return new XElement(ns + "PollId", pollId);
            }

            switch (operation)
            {
                case "Poll":
                    return new XElement(ns + "Completed", Finished.ContainsKey(body.Value) ? "true" : "false");

                case "Ping":
                    return new XElement(ns + "Pong", "Pong to " + body.Value);

                case "UploadPortfolio":
                    {
                        XDocument rml = Rml(body);
                        int count = Count(rml);
                        Keep(Text(body, "PortfolioID"), Text(body, "AsOfDate"), count, false);
                        XElement status = rml.Descendants().Any(e => e.Name.LocalName == "positions")
                            ? new XElement(ns + "PortfolioUploadStatus", new XElement(ns + "Status", "SUCCESS"))
                            : TranslationStatus(ns, count);
                        return new XElement(ns + "UploadPortfolioResult", Uri(ns, "URI", Log(count)), status);
                    }

                case "UploadPortfolios":
                case "AddPositions":
                    {
                        // The portfolios are named by each position's clientPortfolioID custom bucket.
                        XDocument rml = Rml(body);
                        var buckets = rml.Descendants().Where(e => e.Name.LocalName == "customBucket"
                            && Text(e, "customDimensionName") == "clientPortfolioID");
                        foreach (var portfolio in buckets.GroupBy(e => Text(e, "customBucketValue")))
                        {
                            Keep(portfolio.Key, Text(body, "AsOfDate"), portfolio.Count(), operation == "AddPositions");
                        }
                        int count = Count(rml);
                        return new XElement(ns + (operation + "Result"), Uri(ns, "URI", Log(count)), TranslationStatus(ns, count));
                    }

                case "DeletePortfolio":
                    {
                        SortedDictionary<string, int> dates;
                        string id = Text(body, "PortfolioID");
                        if (!Portfolios.TryGetValue(id, out dates) || !dates.Remove(Text(body, "AsOfDate")))
                        {
                            throw new InvalidOperationException("Portfolio " + id + " has no holdings as of " + Text(body, "AsOfDate"));
                        }
                        if (dates.Count == 0)
                        {
                            Portfolios.Remove(id);
                        }
                        return new XElement(ns + "WSGatewayDefaultResponse");
                    }

                case "ListPortfolios":
                    return new XElement(ns + "ListPortfoliosResult",
                        new XElement(ns + "PortfolioHandleList",
                            Portfolios.OrderBy(p => p.Key).Select(p => new XElement(ns + "PortfolioHandle",
                                new XElement(ns + "DisplayName", p.Key),
                                new XElement(ns + "PortfolioID", p.Key),
                                Text(body, "IncludeAsOfDates") == "true"
                                    ? new XElement(ns + "AsOfDateList", p.Value.Keys.Select(d => new XElement(ns + "AsOfDate", d)))
                                    : null))));

                case "AnalyzeRiskOfPortfolios":
                    {
                        XElement settings = body.Elements().First(e => e.Name.LocalName == "RiskSettings");
                        string asOfDate = Text(settings, "AsOfDate");
                        XElement results = new XElement("rmlResults",
                            new XAttribute("analysisDate", Text(settings, "AnalysisDate")),
                            new XAttribute("baseCurrency", Text(settings, "BaseCurrency")));
                        foreach (XElement description in body.Descendants().Where(e => e.Name.LocalName == "PortfolioDescription"))
                        {
                            string id = Text(description, "PortfolioID");
                            SortedDictionary<string, int> dates;
                            int count;
                            if (!Portfolios.TryGetValue(id, out dates) || !dates.TryGetValue(asOfDate, out count))
                            {
                                throw new InvalidOperationException("Portfolio " + id + " has no holdings as of " + asOfDate);
                            }
                            results.Add(new XElement("portfolio", new XAttribute("id", id),
                                new XAttribute("alias", Text(description, "PortfolioAlias")), new XAttribute("positionCount", count)));
                        }
                        return new XElement(ns + "AnalyzeRiskOfPortfoliosResult", Uri(ns, "URI", results));
                    }

                case "EnrichPositions":
                    {
                        XDocument rml = Rml(body);
                        int count = Count(rml);
                        XElement enriched = new XElement("rmlResults", new XAttribute("asOfDate", Text(body, "AsOfDate")),
                            new XAttribute("enrichedPositions", count));
                        return new XElement(ns + "EnrichRMLPositionsResult", Uri(ns, "logURI", Log(count)), Uri(ns, "resultURI", enriched));
                    }

                case "ManagedQuery":
                    {
                        XElement query = Rml(body).Root;
                        // The query is never run: the result always has zero rows and only names
                        // the root element of the query document.
                        return Uri(ns, "QueryResult", new XElement("queryResults", new XAttribute("query", query.Name.LocalName), new XAttribute("rows", 0)));
                    }
            }
            throw new NotSupportedException(operation + " is not served by the WSGateway stand-in");
        }

        private static void Keep(string id, string asOfDate, int count, bool add)
        {
            SortedDictionary<string, int> dates;
            if (!Portfolios.TryGetValue(id, out dates))
            {
                Portfolios[id] = dates = new SortedDictionary<string, int>();
            }
            int before;
            // UploadPortfolio replaces the count kept for that date, while AddPositions adds to
            // it.
            dates[asOfDate] = (add && dates.TryGetValue(asOfDate, out before) ? before : 0) + count;
        }

        private static int Count(XDocument rml)
        {
            return rml.Descendants().Where(e => e.Name.LocalName == "positions").Sum(e => e.Elements().Count())
                + rml.Descendants().Count(e => e.Name.LocalName == "holding");
        }

        private static XElement Log(int count)
        {
            return new XElement("positionLog", new XAttribute("positionCount", count), new XAttribute("status", "SUCCESS"));
        }

        private static XElement TranslationStatus(XNamespace ns, int count)
        {
            return new XElement(ns + "PositionTranslationStatus", new XElement(ns + "SummaryInfo", new XElement(ns + "PositionCount", count)));
        }

        // A document sent as base64 bytes, as the proxies' byte[] members are.
        private static XElement Uri(XNamespace ns, string name, XElement document)
        {
            return new XElement(ns + name, Convert.ToBase64String(Encoding.UTF8.GetBytes(document.ToString())));
        }

        // The RML (or query) document in the URI (or TemplateURI) member of a request payload.
        private static XDocument Rml(XElement payload)
        {
            XElement uri = payload.Descendants().First(e => e.Name.LocalName.EndsWith("URI"));
            return XDocument.Load(new MemoryStream(Convert.FromBase64String(uri.Value)));
        }

        private static string Text(XElement parent, string name)
        {
            return parent.Elements().Where(e => e.Name.LocalName == name).Select(e => e.Value).FirstOrDefault();
        }
    }
}
