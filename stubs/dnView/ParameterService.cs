// Stand-in for the host program's dnView library.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace dnView.Services
{
    public static class ParameterService
    {
        /// <summary>
        /// The parameter, or its first item when it is a sequence other than a string, as an int.
        /// 0 when that is no integer.
        /// </summary>
        public static int GetFirstValueFromParamAsInt(object parameter)
        {
            var value = parameter;
            if (parameter is IEnumerable sequence && !(parameter is string))
            {
                value = sequence.Cast<object>().FirstOrDefault();
            }
            int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), out int result);
            return result;
        }
    }
}
