/*
 * Holds one security's descriptive fields behind plain properties that do no checking, and formats
 * them into a one-line display string. ToString joins the Name, the Symbol in parentheses, the
 * Currency in square brackets, and an exchange or region name in braces.
 */
using System;

namespace ElvaRo.WinForms.Trader
{
    public class SecurityInfo
    {
        private string _Symbol;
        private string _Name;
        private string _Currency;
        private double _Price;
        private string _ExchangeShort;
        private string _ExchangeLong;
        private string _Type;
        private string _Region;
        private string _TimeZone;

        public string Symbol
        {
            get { return _Symbol; }
            set { _Symbol = value; }
        }
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public string Currency
        {
            get { return _Currency; }
            set { _Currency = value; }
        }
        public double Price
        {
            get { return _Price; }
            set { _Price = value; }
        }
        public string ExchangeShort
        {
            get { return _ExchangeShort; }
            set { _ExchangeShort = value; }
        }
        public string ExchangeLong
        {
            get { return _ExchangeLong; }
            set { _ExchangeLong = value; }
        }
        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
        public string Region
        {
            get { return _Region; }
            set { _Region = value; }
        }
        public string TimeZone
        {
            get { return _TimeZone; }
            set { _TimeZone = value; }
        }

        public override string ToString()
        {
            // Only an empty string drops a part. A null Symbol still gives "() ", and a null
            // Currency gives "[] ".
            var symbol = Symbol == "" ? "" : "(" + Symbol + ") ";
            var currency = Currency == "" ? "" : "[" + Currency + "] ";
            // ExchangeLong takes precedence over Region. When both are null or empty, the braces
            // are left out.
            var exchangeName = "";
            if (ExchangeLong != null && ExchangeLong != "")
                exchangeName = "{" + ExchangeLong + "}";
            else if (Region != null && Region != "")
                exchangeName = "{" + Region + "}";

            // Each part already ends in a space and the template adds another. So Name N, Symbol
            // S, Currency C and ExchangeLong X give "N (S)  [C]  {X}".
            return $"{Name} {symbol} {currency} {exchangeName}";
        }
    }
}
