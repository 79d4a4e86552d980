/*
 * Reads merchant settings from app config, builds one API client and sends its log output to the
 * console. It then runs a single order through QR-code payment, query, close and a second query,
 * printing each response.
 */
using System;
using System.Configuration;
using VelviNix;

namespace Example
{
    /// <summary>
    /// 商户接入示例：扫码下单、查询订单、关闭订单、再次查询
    /// </summary>
    internal class Program
    {
        private static void Main()
        {
            var settings = ConfigurationManager.AppSettings;
            var api = new VelviNixApi(settings["MerchantCode"], settings["PrivateKey"], settings["AesKey"]);
            VelviNixApi.SetLogger(Console.WriteLine);

            // A millisecond timestamp serves as the order number, and all four calls reuse it so
            // they act on the same order.
            var out_trade_no = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            var pay = api.QrCodePay(out_trade_no, PayWay.WXZF, 100, "http://127.0.0.1/notify", "示例商品");
            Print("扫码下单", pay, pay.status);
            var query = api.QueryOrder(out_trade_no);
            Print("查询订单", query, query.status);
            var close = api.CloseOrder(out_trade_no);
            Print("关闭订单", close, close.status);
            // This query repeats after the close so the printed status shows the order's state
            // after closing.
            query = api.QueryOrder(out_trade_no);
            Print("再次查询", query, query.status);
        }

        private static void Print(string name, ApiResponse result, OrderStaus status)
        {
            Console.WriteLine("{0}：order_no={1}，resp_code={2}，resp_msg={3}，result_code={4}，result_msg={5}，status={6}",
                name, result.order_no, result.resp_code, result.resp_msg, result.result_code, result.result_msg, status);
        }
    }
}
