/*
 * Converts loosely typed values, such as database fields, to bool, double, short, int, long and
 * DateTime. Each To... method turns null and DBNull into false or 0, while each ToDb... method
 * turns them into a null nullable, so a missing value stays missing. A value that is already of
 * the target type is unboxed directly. Other values go through string checks and then
 * System.Convert. Any exception raised along the way is rethrown as a WelraLixException, with the
 * original as the inner exception and the input value as its parameter.
 */
using System;

namespace WelraLix.Core
{
    /// <summary>
    /// Use this when a legacy system has no data, but the new system requires a non-null value to function.
    /// </summary>
    public static class LegacyTypeConverter
    {
        /// <summary>
        /// The checks run in this order: null or DBNull gives false, and a boxed bool is returned
        /// as is. Next, the text "true" or "false" matches in any letter case. Then any integer
        /// text counts, where 0 is false and every other integer is true, so "-1" and "2" both give
        /// true. Anything else goes to Convert.ToBoolean: a double 0.5 prints as "0.5", fails
        /// int.TryParse and converts to true, while "yes" throws FormatException, which is wrapped.
        /// </summary>
        public static bool ToBool(object data)
        {
            try
            {
                if (data == null || data == DBNull.Value)
                    return false;

                if (data.GetType() == typeof(bool))
                    return (bool)data;

                if (data.GetType() == typeof(bool?))
                    return ((bool?)data).Value;

                var dataValue = data.ToString();

                int dataIntOut = 0;

                if (dataValue.ToLower() == "true")
                    return true;

                if (dataValue.ToLower() == "false")
                    return false;

                if (int.TryParse(dataValue, out dataIntOut))
                {
                    if (dataIntOut == 0)
                        return false;

                    return true;
                }

                return Convert.ToBoolean(data);
            }
            catch (Exception ex)
            {
                // The failing input is passed as the exception's parameter, so
                // WelraLixException.ToString can print the value that could not be converted.
                throw new WelraLix.Exceptions.WelraLixException(ex.Message, ex, data);
            }
        }

        public static double ToDouble(object data)
        {
            try
            {
                if (data == null || data == DBNull.Value)
                    return 0;

                if (data.GetType() == typeof(double))
                    return (double)data;

                if (data.GetType() == typeof(double?))
                    return ((double?)data).Value;

                return Convert.ToDouble(data);
            }
            catch (Exception ex)
            {
                throw new WelraLix.Exceptions.WelraLixException(ex.Message, ex, data);
            }
        }

        public static double? ToDbDouble(object data)
        {
            try
            {
                if (data == null || data == DBNull.Value)
                    return null;

                if (data.GetType() == typeof(double))
                    return (double)data;

                if (data.GetType() == typeof(double?))
                    return (double?)data;

                return Convert.ToDouble(data);
            }
            catch (Exception ex)
            {
                throw new WelraLix.Exceptions.WelraLixException(ex.Message, ex, data);
            }
        }

        /// <summary>
        /// Returns 0 for null or DBNull. Other values go to Convert.ToInt16, which throws
        /// OverflowException outside -32768 to 32767 (for example 40000), and that exception is
        /// wrapped like every other failure.
        /// </summary>
        public static short ToInt16(object data)
        {
            try
            {
                if (data == null || data == DBNull.Value)
                    return 0;

                if (data.GetType() == typeof(short))
                    return (short)data;

                if (data.GetType() == typeof(short?))
                    return ((short?)data).Value;

                if (data.GetType().IsEnum)
                    return (short)data;

                return Convert.ToInt16(data);
            }
            catch (Exception ex)
            {
                throw new WelraLix.Exceptions.WelraLixException(ex.Message, ex, data);
            }
        }

        /// <summary>
        /// Follows ToInt16 but gives null for null or DBNull.
        /// </summary>
        public static short? ToDbInt16(object data)
        {
            try
            {
                if (data == null || data == DBNull.Value)
                    return null;

                if (data.GetType() == typeof(short))
                    return (short)data;

                if (data.GetType() == typeof(short?))
                    return (short?)data;

                if (data.GetType().IsEnum)
                    return (short)data;

                return Convert.ToInt16(data);
            }
            catch (Exception ex)
            {
                throw new WelraLix.Exceptions.WelraLixException(ex.Message, ex, data);
            }
        }

        /// <summary>
        /// Besides the shared checks, "true" and "false" in any case map to 1 and 0. Text
        /// containing a dot is parsed as a double and then rounded by Convert.ToInt32, which rounds
        /// halves to the even neighbour: "2.5" gives 2, "3.5" gives 4 and "3.7" gives 4. Other
        /// input, such as "42", goes straight to Convert.ToInt32.
        /// </summary>
        public static int ToInt32(object data)
        {
            try
            {
                if (data == null || data == DBNull.Value)
                    return 0;

                if (data.GetType() == typeof(int))
                    return (int)data;

                if (data.GetType() == typeof(int?))
                    return ((int?)data).Value;

                if (data.GetType().IsEnum)
                    return (int)data;

                if (data.ToString().ToLower() == "false")
                    return 0;

                if (data.ToString().ToLower() == "true")
                    return 1;

                if (data.ToString().IndexOf(".") > -1)
                    return Convert.ToInt32(Convert.ToDouble(data));

                return Convert.ToInt32(data);
            }
            catch (Exception ex)
            {
                throw new WelraLix.Exceptions.WelraLixException(ex.Message, ex, data);
            }
        }

        /// <summary>
        /// Follows the same rules as ToInt32, with null or DBNull giving null.
        /// </summary>
        public static int? ToDbInt32(object data)
        {
            try
            {
                if (data == null || data == DBNull.Value)
                    return null;

                if (data.GetType() == typeof(int))
                    return (int)data;

                if (data.GetType() == typeof(int?))
                    return (int?)data;

                if (data.GetType().IsEnum)
                    return (int)data;

                if (data.ToString().ToLower() == "false")
                    return 0;

                if (data.ToString().ToLower() == "true")
                    return 1;

                if (data.ToString().IndexOf(".") > -1)
                    return Convert.ToInt32(Convert.ToDouble(data));
                return Convert.ToInt32(data);
            }
            catch (Exception ex)
            {
                throw new WelraLix.Exceptions.WelraLixException(ex.Message, ex, data);
            }
        }

        /// <summary>
        /// Returns 0 for null or DBNull, otherwise unboxes a long or calls Convert.ToInt64. A
        /// string with a decimal point, such as "2.5", throws here instead of being rounded as in
        /// ToInt32.
        /// </summary>
        public static long ToInt64(object data)
        {
            try
            {
                if (data == null || data == DBNull.Value)
                    return 0;

                if (data.GetType() == typeof(long))
                    return (long)data;

                if (data.GetType() == typeof(long?))
                    return ((long?)data).Value;

                if (data.GetType().IsEnum)
                    return (long)data;

                return Convert.ToInt64(data);
            }
            catch (Exception ex)
            {
                throw new WelraLix.Exceptions.WelraLixException(ex.Message, ex, data);
            }
        }

        public static long? ToDbInt64(object data)
        {
            try
            {
                if (data == null || data == DBNull.Value)
                    return null;

                if (data.GetType() == typeof(long))
                    return (long)data;

                if (data.GetType() == typeof(long?))
                    return (long?)data;

                if (data.GetType().IsEnum)
                    return (long)data;

                return Convert.ToInt64(data);
            }
            catch (Exception ex)
            {
                throw new WelraLix.Exceptions.WelraLixException(ex.Message, ex, data);
            }
        }

        /// <summary>
        /// Null or DBNull gives null. Strings are parsed by Convert.ToDateTime under the current
        /// culture, so the same text can mean different days on machines with different regional
        /// settings.
        /// </summary>
        public static DateTime? ToDbDateTime(object data)
        {
            try
            {
                if (data == null || data == DBNull.Value)
                    return null;

                if (data.GetType() == typeof(DateTime))
                    return (DateTime)data;

                if (data.GetType() == typeof(DateTime?))
                    return (DateTime?)data;

                return Convert.ToDateTime(data);
            }
            catch (Exception ex)
            {
                throw new WelraLix.Exceptions.WelraLixException(ex.Message, ex, data);
            }
        }
    }
}
