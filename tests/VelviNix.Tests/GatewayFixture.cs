/*
 * Starts one Gateway at the configured LORRATECTradeGateway address and a VelviNixApi for the
 * whole "Gateway" collection, stopping the listener on Dispose; the Gateway verifies with
 * PublicKey, the Api signs with PrivateKey, and both share AesKey.
 */
using System;
using System.Configuration;
using Stubs;
using Xunit;

namespace VelviNix.Tests
{
    /// <summary>
    /// 在 App.config 的 LORRATECTradeGateway 地址上启动支付网关替身
    /// </summary>
    public class GatewayFixture : IDisposable
    {
        public Gateway Gateway { get; private set; }

        public VelviNixApi Api { get; private set; }

        public GatewayFixture()
        {
            // HttpListener requires each prefix to end in "/", so the slash is added to the
            // configured address.
            Gateway = new Gateway(ConfigurationManager.AppSettings["LORRATECTradeGateway"] + "/", TestKeys.MerchantCode, TestKeys.PublicKey, TestKeys.AesKey, TestKeys.ShopId);
            Gateway.Start();
            Api = new VelviNixApi(TestKeys.MerchantCode, TestKeys.PrivateKey, TestKeys.AesKey);
        }

        public static string NewOrderNo()
        {
            // The Gateway keeps every order for its lifetime and rejects a repeated out_trade_no,
            // so each test takes a fresh 32-digit hex GUID.
            return Guid.NewGuid().ToString("N");
        }

        public void Dispose()
        {
            Gateway.Stop();
        }
    }

    [CollectionDefinition("Gateway")]
    public class GatewayCollection : ICollectionFixture<GatewayFixture>
    {
    }
}
