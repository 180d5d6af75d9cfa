/*
 * Constructing an instance looks up the en-us culture, clears its cached data, then reads its
 * currency decimal separator and discards the value.
 */
using System;
using System.Globalization;

namespace ManagedBootstrap
{
    class CultureDataWorkaround
    {
        public CultureDataWorkaround()
        {
            CultureInfo cinfo = CultureInfo.GetCultureInfo("en-us");
            cinfo.ClearCachedData();

            NumberFormatInfo iinfo = cinfo.NumberFormat;
            String one = iinfo.CurrencyDecimalSeparator;
        }
    }
}
