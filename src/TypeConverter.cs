/*
 * Converts loosely typed deserialized values, such as dictionaries, to a requested type through
 * one shared, lazily created JavaScriptSerializer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Web.Script.Serialization;

namespace VelviNix
{
    internal class TypeConverter
    {
        private static object _converterLocker = new object();
        private static JavaScriptSerializer _converter;
        private static JavaScriptSerializer Converter
        {
            get
            {
                if (_converter == null)
                {
                    lock (_converterLocker)
                    {
                        // This second null check inside the lock stops two threads that both saw
                        // null from each creating a serializer.
                        if (_converter == null)
                        {
                            _converter = new JavaScriptSerializer();
                        }
                    }
                }
                return _converter;
            }
        }
        public static object ConvertToType(object value, Type targetType)
        {
            return Converter.ConvertToType(value, targetType);
        }
    }
}
