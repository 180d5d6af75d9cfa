using System;
using System.Globalization;

namespace ManagedBootstrap
{
    class DID1228485Workaround
    {
        public DID1228485Workaround()
        {
            CultureInfo cinfo = CultureInfo.GetCultureInfo("en-us");
            cinfo.ClearCachedData();

            NumberFormatInfo iinfo = cinfo.NumberFormat;
            String one = iinfo.CurrencyDecimalSeparator;
        }
    }
}
