/*
 * Copies property values by reflection from a source object into a new instance of D, pairing
 * properties that share both name and type.
 */
using System;
using System.Reflection;

namespace DALVANIX.Helper
{
    /// <summary>
    /// 类自动赋值
    /// </summary>
    public class MapperHelper
    {
        /// <summary>
        /// 源对象属性映射到目标对象
        /// </summary>
        /// <typeparam name="D"></typeparam>
        /// <typeparam name="S"></typeparam>
        /// <param name="s"></param>
        /// <returns></returns>
        public static D Mapper<D, S>(S s)
        {
            // D needs a public parameterless constructor, and properties with no match keep their
            // default values.
            D d = Activator.CreateInstance<D>();
            try
            {
                var Types = s.GetType();//获得类型
                var Typed = typeof(D);
                // Uses the runtime type of s, so properties declared on a derived type also match.
                // Properties named Error or Item are never copied. Every source property scans all
                // target properties, so the work grows with the product of both counts.
                foreach (PropertyInfo sp in Types.GetProperties())//获得类型的属性字段
                {
                    foreach (PropertyInfo dp in Typed.GetProperties())
                    {
                        if (dp.Name == sp.Name && dp.PropertyType == sp.PropertyType && dp.Name != "Error" && dp.Name != "Item")
                        {
                            dp.SetValue(d, sp.GetValue(s, null), null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return d;
        }
    }
}
