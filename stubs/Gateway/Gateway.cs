// 聚合支付网关的替身（stand-in）：真实网关在此无法使用，本程序只在本机 127.0.0.1 上供测试和示例调用。
// 它按收到的请求真实地建单、查单、关单、退款并签名应答，但不是真实的支付网关，也不做任何真实收款。
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using VelviNix;
using VelviNix.Tool;

namespace Stubs
{
    /// <summary>
    /// 支付网关替身
    /// </summary>
    public class Gateway
    {
        private class Order
        {
            public string order_no, out_trade_no, notify_url, body, sn, pay_time;
            public int amount, balance, pay_way;
            public OrderStaus status;
        }

        private class RefundOrder
        {
            public string refund_no, out_refund_no, out_trade_no, refund_time, result_msg;
            public int refund_amount, total_amount;
            public OrderStaus status;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly JavaScriptSerializer _json = new JavaScriptSerializer();
        private readonly Dictionary<string, Order> _orders = new Dictionary<string, Order>();
        private readonly Dictionary<string, RefundOrder> _refunds = new Dictionary<string, RefundOrder>();
        private readonly string _prefix, _merchantCode, _publicKey, _aesKey, _shopId;
        private int _seq;

        /// <summary>
        /// 最后一次请求的User-Agent
        /// </summary>
        public string LastUserAgent { get; private set; }

        /// <param name="prefix">监听地址，如 http://127.0.0.1:18080/v1.1/</param>
        /// <param name="merchantCode">商户号</param>
        /// <param name="publicKey">商户RSA公钥</param>
        /// <param name="aesKey">商户AES密钥</param>
        /// <param name="shopId">支付宝小程序ShopId</param>
        public Gateway(string prefix, string merchantCode, string publicKey, string aesKey, string shopId)
        {
            _prefix = prefix;
            _merchantCode = merchantCode;
            _publicKey = publicKey;
            _aesKey = aesKey;
            _shopId = shopId;
            _listener.Prefixes.Add(prefix);
        }

        public static void Main()
        {
            var settings = ConfigurationManager.AppSettings;
            var gateway = new Gateway(settings["Prefix"], settings["MerchantCode"], settings["PublicKey"], settings["AesKey"], settings["ShopId"]);
            gateway.Start();
            Console.WriteLine("支付网关替身已启动：{0}", settings["Prefix"]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        /// <summary>
        /// 测试专用：把待支付的订单标记为已支付，向订单的notify_url发送支付通知（发送失败忽略），返回通知的JSON
        /// </summary>
        /// <param name="out_trade_no">商户订单号</param>
        public string Pay(string out_trade_no)
        {
            string json, notify_url;
            lock (_orders)
            {
                Order order;
                if (!_orders.TryGetValue(out_trade_no, out order) || order.status != OrderStaus.Pay)
                {
                    throw new InvalidOperationException("订单不存在或不是待支付：" + out_trade_no);
                }
                order.status = OrderStaus.PaySuccess;
                order.pay_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                var notice = Fields(order);
                notice["sign"] = Sign(notice);
                json = _json.Serialize(notice);
                notify_url = order.notify_url;
            }
            try
            {
                using (var client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    client.UploadString(notify_url, json);
                }
            }
            catch (Exception)
            {
                //通知发送失败忽略
            }
            return json;
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            LastUserAgent = context.Request.UserAgent;
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            var segments = context.Request.Url.AbsolutePath.Split('/');
            var action = segments[segments.Length - 2] + "/" + segments[segments.Length - 1];
            if (action == "Activity/SynchronizeOrderStatus")
            {
                SynchronizeOrderStatus(context, body);
                return;
            }
            Dictionary<string, object> answer;
            try
            {
                lock (_orders)
                {
                    answer = Answer(action, (Dictionary<string, object>)_json.DeserializeObject(body));
                }
            }
            catch (Exception ex)
            {
                answer = Response("1", ex.Message, "1", ex.Message);
            }
            answer["sign"] = Sign(answer);
            Write(context, 200, _json.Serialize(answer));
        }

        private Dictionary<string, object> Answer(string action, Dictionary<string, object> request)
        {
            if (Get(request, "merchant_code") != _merchantCode)
            {
                return Response("1", "商户不存在", "1", "商户不存在");
            }
            if (!RSAUtil.CheckSign(_publicKey, Join(request), Get(request, "sign")))
            {
                return Response("1", "签名错误", "1", "签名错误");
            }
            switch (action)
            {
                case "Trade/JsPay":
                case "Trade/MiniPay":
                case "Trade/H5Pay":
                case "Trade/QuickPay":
                case "Trade/BarcodePay":
                case "Trade/WapPay":
                case "Iot/orderpush":
                    return CreateOrder(request);
                case "Trade/QueryOrder":
                case "Iot/OrderQuery":
                    return QueryOrder(request);
                case "Trade/CloseOrder":
                case "Iot/OrderCancel":
                    return CloseOrder(request);
                case "Trade/Refund":
                    return Refund(request);
                case "Trade/QueryRefundOrder":
                    return QueryRefundOrder(request);
                case "Trade/QueryOpenid":
                    if (Get(request, "auth_code") == string.Empty)
                    {
                        return Fail("缺少auth_code");
                    }
                    var openid = Success();
                    openid["openid"] = Derive("o", Get(request, "appid") + "|" + Get(request, "auth_code"));
                    openid["sub_openid"] = Derive("s", Get(request, "appid") + "|" + Get(request, "auth_code"));
                    return openid;
                case "Trade/QueryUserId":
                    if (Get(request, "userAuthCode") == string.Empty)
                    {
                        return Fail("缺少userAuthCode");
                    }
                    var userid = Success();
                    userid["userid"] = Derive("u", Get(request, "userAuthCode"));
                    return userid;
                case "Merchant/AliShopIdQuery":
                    var shop = Success();
                    shop["ShopId"] = _shopId;
                    return shop;
                default:
                    return Response("1", "接口不存在", "1", "接口不存在");
            }
        }

        private Dictionary<string, object> CreateOrder(Dictionary<string, object> request)
        {
            var out_trade_no = Get(request, "out_trade_no");
            int amount, pay_way;
            int.TryParse(Get(request, "amount"), out amount);
            int.TryParse(Get(request, "pay_way"), out pay_way);
            if (out_trade_no == string.Empty)
            {
                return Fail("缺少商户订单号");
            }
            if (_orders.ContainsKey(out_trade_no))
            {
                return Fail("商户订单号重复");
            }
            if (amount <= 0)
            {
                return Fail("订单金额必须大于0");
            }
            var order = new Order
            {
                order_no = string.Format("GW{0:D8}", ++_seq),
                out_trade_no = out_trade_no,
                notify_url = Get(request, "notify_url"),
                body = Get(request, "body"),
                sn = Get(request, "sn"),
                amount = amount,
                balance = amount,
                pay_way = pay_way,
                status = OrderStaus.Pay
            };
            _orders.Add(out_trade_no, order);
            var answer = Success(Fields(order));
            var link = string.Format("{0}cashier/{1}", _prefix, order.order_no);
            answer["td_code"] = link;
            answer["jspay_url"] = link;
            answer["wap_url"] = link;
            answer["jspay_info"] = "prepay_id=" + order.order_no;
            return answer;
        }

        private Dictionary<string, object> QueryOrder(Dictionary<string, object> request)
        {
            Order order;
            if (!_orders.TryGetValue(Get(request, "out_trade_no"), out order))
            {
                return Fail("订单不存在");
            }
            return Success(Fields(order));
        }

        private Dictionary<string, object> CloseOrder(Dictionary<string, object> request)
        {
            Order order;
            if (!_orders.TryGetValue(Get(request, "out_trade_no"), out order))
            {
                return Fail("订单不存在");
            }
            if (order.status != OrderStaus.Pay)
            {
                return Fail(string.Format("订单状态为{0}，不能关闭", order.status));
            }
            order.status = OrderStaus.Cancelled;
            return Success(Fields(order));
        }

        private Dictionary<string, object> Refund(Dictionary<string, object> request)
        {
            Order order;
            if (!_orders.TryGetValue(Get(request, "out_trade_no"), out order))
            {
                return Fail("订单不存在");
            }
            if (order.status != OrderStaus.PaySuccess)
            {
                return Fail("订单未支付，不能退款");
            }
            int refund_amount;
            int.TryParse(Get(request, "refund_amount"), out refund_amount);
            var refund = new RefundOrder
            {
                refund_no = string.Format("RF{0:D8}", ++_seq),
                out_refund_no = Get(request, "out_refund_no"),
                out_trade_no = order.out_trade_no,
                refund_amount = refund_amount,
                total_amount = order.amount,
                refund_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            };
            if (refund_amount > 0 && refund_amount <= order.balance)
            {
                order.balance -= refund_amount;
                refund.status = OrderStaus.RefundSuccess;
            }
            else
            {
                refund.status = OrderStaus.RefundFail;
                refund.result_msg = string.Format("退款金额{0}不在订单余额{1}之内", refund_amount, order.balance);
            }
            _refunds[refund.out_refund_no] = refund;
            var answer = Success();
            answer["out_refund_no"] = refund.out_refund_no;
            answer["out_trade_no"] = refund.out_trade_no;
            answer["refund_no"] = refund.refund_no;
            answer["total_amount"] = order.amount.ToString();
            answer["order_balance"] = order.balance.ToString();
            return answer;
        }

        private Dictionary<string, object> QueryRefundOrder(Dictionary<string, object> request)
        {
            RefundOrder refund;
            if (!_refunds.TryGetValue(Get(request, "out_refund_no"), out refund))
            {
                return Fail("退款单不存在");
            }
            var answer = Success();
            answer["merchant_code"] = _merchantCode;
            answer["status"] = (int)refund.status;
            answer["out_trade_no"] = refund.out_trade_no;
            answer["refund_no"] = refund.refund_no;
            answer["out_refund_no"] = refund.out_refund_no;
            answer["refund_amount"] = refund.refund_amount.ToString();
            answer["total_amount"] = refund.total_amount.ToString();
            answer["refund_time"] = refund.refund_time;
            answer["result_msg"] = refund.result_msg ?? answer["result_msg"];
            return answer;
        }

        /// <summary>
        /// 同步订单状态：不验签，成功返回204
        /// </summary>
        private void SynchronizeOrderStatus(HttpListenerContext context, string body)
        {
            Dictionary<string, object> param;
            try
            {
                param = (Dictionary<string, object>)_json.DeserializeObject(body);
            }
            catch (Exception)
            {
                Write(context, 200, _json.Serialize(new Dictionary<string, object> { { "code", "malformed" }, { "message", "请求json格式不正确" } }));
                return;
            }
            foreach (var field in new[] { "out_trade_no", "status" })
            {
                if (Get(param, field) == string.Empty)
                {
                    Write(context, 200, _json.Serialize(new Dictionary<string, object> { { "code", "empty" }, { "message", field + "不能为空" } }));
                    return;
                }
            }
            Write(context, 204, null);
        }

        private Dictionary<string, object> Fields(Order order)
        {
            return new Dictionary<string, object>
            {
                { "merchant_code", _merchantCode },
                { "order_no", order.order_no },
                { "out_trade_no", order.out_trade_no },
                { "pay_time", order.pay_time },
                { "status", (int)order.status },
                { "amount", order.amount.ToString() },
                { "pay_way", order.pay_way }
            };
        }

        private static Dictionary<string, object> Success(Dictionary<string, object> fields = null)
        {
            var answer = Response("0", "成功", "0", "成功");
            if (fields != null)
            {
                foreach (var pair in fields)
                {
                    answer[pair.Key] = pair.Value;
                }
            }
            return answer;
        }

        private static Dictionary<string, object> Fail(string message)
        {
            return Response("0", "成功", "1", message);
        }

        private static Dictionary<string, object> Response(string resp_code, string resp_msg, string result_code, string result_msg)
        {
            return new Dictionary<string, object>
            {
                { "resp_code", resp_code },
                { "resp_msg", resp_msg },
                { "result_code", result_code },
                { "result_msg", result_msg }
            };
        }

        private static string Get(Dictionary<string, object> values, string key)
        {
            object value;
            return values != null && values.TryGetValue(key, out value) && value != null ? value.ToString() : string.Empty;
        }

        /// <summary>
        /// 除sign外的非空字段排序后以 k=v&amp;k=v 拼接
        /// </summary>
        private static string Join(Dictionary<string, object> values)
        {
            var sorted = new SortedDictionary<string, string>();
            foreach (var pair in values)
            {
                if (pair.Key != "sign" && pair.Value != null && pair.Value.ToString() != string.Empty)
                {
                    sorted.Add(pair.Key, pair.Value.ToString());
                }
            }
            return string.Join("&", sorted.Select(x => x.Key + "=" + x.Value));
        }

        /// <summary>
        /// 应答签名：SHA-1（大写十六进制）后用AES-CBC加密，再Base64
        /// </summary>
        private string Sign(Dictionary<string, object> values)
        {
            using (var sha1 = SHA1.Create())
            using (var aes = Aes.Create())
            {
                var hash = string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(Join(values))).Select(b => b.ToString("X2")));
                var plain = Encoding.UTF8.GetBytes(hash);
                aes.Key = Encoding.UTF8.GetBytes(_aesKey);
                aes.IV = Encoding.UTF8.GetBytes("PAIDUIJFPAIDUIJF");
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        private static string Derive(string prefix, string code)
        {
            using (var sha1 = SHA1.Create())
            {
                return prefix + string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(code)).Take(12).Select(b => b.ToString("x2")));
            }
        }

        private static void Write(HttpListenerContext context, int statusCode, string text)
        {
            context.Response.StatusCode = statusCode;
            if (text != null)
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            context.Response.Close();
        }
    }
}
