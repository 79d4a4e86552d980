using System.Collections.Generic;

namespace VelviNix
{
    /// <summary>
    /// 同步订单状态传递参数
    /// </summary>
    public class SyncOrderStatusParam : ApiParam
    {
        /// <summary>
        /// 小程序appId
        /// </summary>
        public string sub_appid { get; set; }
        /// <summary>
        /// 小程序门店编号
        /// </summary>
        public string out_shop_no { get; set; }
        /// <summary>
        /// 客人openId
        /// </summary>
        public string sub_openid { get; set; }
        /// <summary>
        /// 见下字段说明dict_entry_type
        /// </summary>
        public string login_token { get; set; }

        /// <summary>
        /// 订单归属平台
        /// </summary>
        public string order_entry { get; set; }
        /// <summary>
        /// 总金额(单位分)
        /// </summary>
        public int total_amount { get; set; }
        /// <summary>
        /// 优惠金额(单位分)
        /// </summary>
        public int discount_amount { get; set; }
        /// <summary>
        /// 需要支付的(单位分)
        /// </summary>
        public int user_amount { get; set; }
        /// <summary>
        /// 目前状态 "paying": 支付中 "complete": 支付完成
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 状态改变时间,格式:yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string action_time { get; set; }
        /// <summary>
        /// 支付完成时间,格式:yyyy-MM-dd HH:mm:ss (status为complete时需要)
        /// </summary>
        public string pay_time { get; set; }
        /// <summary>
        /// 聚合支付平台 “交易账单号”
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// 渠道平台 “订单号”
        /// </summary>
        public string out_order_no { get; set; }
        /// <summary>
        /// 渠道平台内 “台位号”
        /// </summary>
        public string out_table_no { get; set; }
        /// <summary>
        /// 用餐人数
        /// </summary>
        public int people_count { get; set; }
        /// <summary>
        /// 聚合支付平台 内的 商户编码
        /// </summary>
        public string jsh_merchant_code { get; set; }
        /// <summary>
        /// 菜品列表
        /// </summary>
        public List<SyncOrderDish> dish_list { get; set; }

        /// <summary>
        /// 离散值：
        /// 1:无场景值
        /// 2:提供方 调用 唤醒微信支付 调(WX.requestPayment) （此场景值slzf拉起 带chargeid ,cleartime）流程
        /// 3: 提供方 调用 引导用户 链接ext页面 - 兼容模式 （渠道方自己负责 获取微信openid生成订单）
        ///  </summary>
        public int Scene { get; set; }
        
    }

    /// <summary>
    /// 菜品聊表
    /// </summary>
    public class SyncOrderDish
    {
        /// <summary>
        /// 菜品编码(16位)
        /// </summary>
        public string out_dish_no { get; set; }
        /// <summary>
        /// 菜品名称(32)
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 价格,单位分(32)
        /// </summary>
        public int price { get; set; }
        /// <summary>
        /// 计价单位 (16)
        /// </summary>
        public string unit { get; set; }
        /// <summary>
        /// 点菜数量 (32)
        /// </summary>
        public decimal count { get; set; }
        /// <summary>
        /// 折扣金额 单位分(32)
        /// </summary>  
        public int discount { get; set; }
        /// <summary>
        /// 菜品类型 选值 "dict_dish_type" (16)
        /// </summary>     
        public string type { get; set; }
        /// <summary>
        /// 优先级 (16)
        /// </summary>
        public int priority { get; set; }
        /// <summary>
        /// 菜品属性
        /// </summary>
        public SyncOrderDishProperties properties { get; set; }
    }

    /// <summary>
    /// 菜品属性
    /// </summary>
    public class SyncOrderDishProperties
    {
        /// <summary>
        /// 口味 选值 “dict_diancan_taste" (64)
        /// </summary>
        public string taste { get; set; }
        /// <summary>
        /// 菜式 选值 “dict_diancan_cuisine” (64)
        /// </summary>
        public string cuisine { get; set; }
        /// <summary>
        /// 原材料 选值 “dict_diancan_main_material" (64)
        /// </summary>
        public string main_material { get; set; }
        /// <summary>
        /// 配料 选值 “dict_diancan_ingredients" (64)
        /// </summary>
        public string ingredients { get; set; }
        /// <summary>
        /// 其他 选值 “dict_diancan_others" (64)
        /// </summary>
        public string others { get; set; }
    }
}
