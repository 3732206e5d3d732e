using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using HtmlAgilityPack;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using NordaVo.Models;

namespace NordaVo.Utilities
{
    /// <summary>
    /// Helper methods and the extension methods of the app.
    /// </summary>
    public static class Helpers
    {
        #region fieldvariables

        private const string EMPTY_VALUE = "N/A";

        private static readonly string[] IdentifierColors = { "#2D6CA2", "#3D9B35", "#CA454A", "#E98300", "#6F3C97", "#00857C", "#A05A2C", "#616365" };

        #endregion

        #region Device and platform

        /// <summary>
        /// Tells whether the caller runs on the main thread.
        /// </summary>
        public static bool IsMainThread() => MainThread.IsMainThread;

        /// <summary>
        /// Tells whether the device reaches the internet.
        /// </summary>
        public static bool IsNetworkAvailable() => Connectivity.Current.NetworkAccess == NetworkAccess.Internet;

        /// <summary>
        /// Gets the version of the app, such as "2.1.0".
        /// </summary>
        public static string GetAppBuildVersion() => AppInfo.Current.VersionString;

        /// <summary>
        /// Deletes the PDF files that the app saved in its cache folder.
        /// </summary>
        public static void RemovePdfFiles()
        {
            foreach (string file in Directory.EnumerateFiles(FileSystem.CacheDirectory, "*.pdf"))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Opens the phone dialler with the number.
        /// </summary>
        public static void MakePhoneCall(string number)
        {
            if (PhoneDialer.Default.IsSupported && !string.IsNullOrWhiteSpace(number))
            {
                PhoneDialer.Default.Open(number);
            }
        }

        #endregion

        #region Text

        /// <summary>
        /// Tells whether the address points at a PDF file.
        /// </summary>
        public static bool IsPdfUrl(string url)
        {
            return !string.IsNullOrWhiteSpace(url)
                && url.Split('?', '#')[0].EndsWith(".pdf", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the information of the first contact of the type, or null.
        /// </summary>
        public static string GetContact(this List<Models.Contact> contacts, string contactType)
        {
            return contacts?.FirstOrDefault(c => string.Equals(c.ContactType, contactType, StringComparison.OrdinalIgnoreCase))?.ContactInfo;
        }

        /// <summary>
        /// Gets the address on one line: its lines, then city, state and zip code.
        /// </summary>
        public static string GetFullAddress(Address address)
        {
            if (address == null)
            {
                return string.Empty;
            }

            string stateZip = string.Join(" ", new[] { address.State, address.ZipCode }.Where(p => !string.IsNullOrWhiteSpace(p)));
            var parts = new[] { address.AddressLine1, address.AddressLine2, address.AddressLine3, address.AddressLine4, address.City, stateZip };
            return string.Join(", ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
        }

        /// <summary>
        /// Tells whether the address has a first line, a city, a state and a zip code.
        /// </summary>
        public static bool IsValidAddress(Address address)
        {
            return address != null
                && !string.IsNullOrWhiteSpace(address.AddressLine1)
                && !string.IsNullOrWhiteSpace(address.City)
                && !string.IsNullOrWhiteSpace(address.State)
                && !string.IsNullOrWhiteSpace(address.ZipCode);
        }

        /// <summary>
        /// Joins the parts of a name that are not blank.
        /// </summary>
        public static string GetFullName(string firstName, string middleName, string lastName)
        {
            return string.Join(" ", new[] { firstName, middleName, lastName }.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
        }

        /// <summary>
        /// Gets the client's name from its parts, or its full name when the parts are blank.
        /// </summary>
        public static string GetFormattedClientName(ClientInformation client)
        {
            string name = GetFullName(client.ClientFirstName, client.ClientMiddleName, client.ClientLastName);
            return string.IsNullOrWhiteSpace(name) ? client.ClientFullName?.Trim() : name;
        }

        /// <summary>
        /// Gets a file name for a document: characters a file name cannot hold become "_", and it ends in ".pdf".
        /// </summary>
        public static string GetFormattedPdfFileName(string name)
        {
            string fileName = string.IsNullOrWhiteSpace(name) ? "Document" : name.Trim();
            fileName = string.Concat(fileName.Select(c => Path.GetInvalidFileNameChars().Contains(c) || c == ' ' ? '_' : c));
            return fileName.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) ? fileName : fileName + ".pdf";
        }

        /// <summary>
        /// Gets the text as formatted text; each "{key}" of the meta data becomes its value, in bold.
        /// </summary>
        public static FormattedString GetFormattedText(this string text, Dictionary<string, string> metaData = null, int fontSize = 14, string textColor = null)
        {
            var formattedString = new FormattedString();
            if (string.IsNullOrEmpty(text))
            {
                return formattedString;
            }

            Color color = string.IsNullOrWhiteSpace(textColor) ? null : Color.FromArgb(textColor);
            int position = 0;
            while (position < text.Length)
            {
                int start = text.IndexOf('{', position);
                int end = start < 0 ? -1 : text.IndexOf('}', start);
                string key = end < 0 ? null : text.Substring(start + 1, end - start - 1);
                if (key == null || metaData == null || !metaData.ContainsKey(key))
                {
                    int next = end < 0 ? text.Length : end + 1;
                    AddSpan(formattedString, text.Substring(position, next - position), fontSize, color, false);
                    position = next;
                    continue;
                }

                AddSpan(formattedString, text.Substring(position, start - position), fontSize, color, false);
                AddSpan(formattedString, metaData[key], fontSize, color, true);
                position = end + 1;
            }

            return formattedString;
        }

        /// <summary>
        /// Gets HTML as formatted text: bold for b and strong, a new line for br, p and div.
        /// </summary>
        public static FormattedString GetHtmlFormattedText(string html, int fontSize)
        {
            var formattedString = new FormattedString();
            if (string.IsNullOrWhiteSpace(html))
            {
                return formattedString;
            }

            var document = new HtmlDocument();
            document.LoadHtml(html);
            AddHtmlSpans(formattedString, document.DocumentNode, fontSize, false);
            return formattedString;
        }

        /// <summary>
        /// Gets the share of value in total as a whole percentage; 0 when either is not a number or total is 0.
        /// </summary>
        public static double GetPercentage(string value, string total)
        {
            if (!double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double amount)
                || !double.TryParse(total, NumberStyles.Any, CultureInfo.InvariantCulture, out double whole) || whole == 0)
            {
                return 0;
            }

            return Math.Round(amount / whole * 100);
        }

        /// <summary>
        /// Doubles the single quotes of a text put into a query.
        /// </summary>
        public static string GetQuoteEscapedText(string text) => text?.Replace("'", "''");

        /// <summary>
        /// Gets one of the identifier colours; the index picks it, in turn.
        /// </summary>
        public static Color GetRandomColor(int index) => Color.FromArgb(IdentifierColors[Math.Abs(index) % IdentifierColors.Length]);

        /// <summary>
        /// Gets the height of a list that shows at most maxVisibleRows rows.
        /// </summary>
        public static double CalculateListHeight(int rowCount, int maxVisibleRows, int rowHeight) => Math.Min(rowCount, maxVisibleRows) * rowHeight;

        /// <summary>
        /// Gets the menu items under the menu entry whose link text is the title.
        /// </summary>
        public static List<HtmlNode> ExtractContentMenuNodesFromHtml(string html, string title)
        {
            if (string.IsNullOrWhiteSpace(html) || string.IsNullOrWhiteSpace(title))
            {
                return new List<HtmlNode>();
            }

            var document = new HtmlDocument();
            document.LoadHtml(html);
            HtmlNode menu = document.DocumentNode.Descendants("li").FirstOrDefault(li =>
                string.Equals(WebUtility.HtmlDecode(li.Descendants("a").FirstOrDefault()?.InnerText.Replace("\\n", "").Trim()), title, StringComparison.OrdinalIgnoreCase));
            HtmlNode list = menu?.Descendants("ul").FirstOrDefault();
            return list?.ChildNodes.Where(n => n.Name == "li").ToList() ?? new List<HtmlNode>();
        }

        /// <summary>
        /// Gets "N/A" for a blank text, else the text.
        /// </summary>
        public static string ReplaceIfNull(this string text) => string.IsNullOrWhiteSpace(text) ? EMPTY_VALUE : text;

        /// <summary>
        /// Removes every character but letters and digits, and spaces or the decimal point where asked.
        /// </summary>
        public static string TrimSpecialCharacters(this string text, bool keepSpaces = false, bool keepDecimalPoint = false)
        {
            if (text == null)
            {
                return string.Empty;
            }

            return string.Concat(text.Where(c => char.IsLetterOrDigit(c) || (keepSpaces && c == ' ') || (keepDecimalPoint && c == '.')));
        }

        /// <summary>
        /// Trims the text and folds each run of white space into one space.
        /// </summary>
        public static string TrimExtraSpaces(this string text)
        {
            return text == null ? null : string.Join(" ", text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Capitalizes each word; with lowerFirst, words in capitals are lowered first.
        /// </summary>
        public static string ToTitleCase(this string text, bool lowerFirst = false)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return text;
            }

            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(lowerFirst ? text.ToLower() : text);
        }

        /// <summary>
        /// Tells whether every word of the search text is in the name, in any order.
        /// </summary>
        public static bool HasInexactNameMatch(this string name, string searchText)
        {
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(searchText))
            {
                return false;
            }

            return searchText.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                             .All(word => name.Contains(word, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Tells whether the text holds only digits; with ignoreFormatCharacters, the characters of a phone number are passed over.
        /// </summary>
        public static bool IsNumeric(this string text, bool ignoreFormatCharacters = true)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            string digits = ignoreFormatCharacters ? string.Concat(text.Where(c => !"()-+. ".Contains(c))) : text;
            return digits.Length > 0 && digits.All(char.IsDigit);
        }

        /// <summary>
        /// Gets the text escaped for a URL.
        /// </summary>
        public static string UrlEncode(this string text) => text == null ? string.Empty : Uri.EscapeDataString(text);

        /// <summary>
        /// Gets the digits of a phone number as "555-123-4567", formatting as far as they go.
        /// </summary>
        public static string ToPhoneNumberFormat(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return text;
            }

            string digits = string.Concat(text.Where(char.IsDigit));
            if (digits.Length <= 3)
            {
                return digits;
            }

            return digits.Length <= 6
                ? $"{digits[..3]}-{digits[3..]}"
                : $"{digits[..3]}-{digits[3..6]}-{digits[6..]}";
        }

        /// <summary>
        /// Gets the items joined by commas, each in quoteCharacter where asked.
        /// </summary>
        public static string ToCommaSeparatedString(this List<string> items, bool addQuotes = false, string quoteCharacter = "\"")
        {
            if (items == null)
            {
                return string.Empty;
            }

            return string.Join(",", items.Select(item => addQuotes ? $"{quoteCharacter}{item}{quoteCharacter}" : item));
        }

        #endregion

        #region Numbers and dates

        /// <summary>
        /// Gets the amount as "$1,234.56", with a leading minus sign when negative.
        /// </summary>
        public static string ToAmountFormat(this double amount, bool showCurrencySymbol = true, int decimalPlaces = 2)
        {
            string number = Math.Abs(amount).ToString("N" + decimalPlaces, CultureInfo.InvariantCulture);
            return $"{(amount < 0 ? "-" : string.Empty)}{(showCurrencySymbol ? "$" : string.Empty)}{number}";
        }

        /// <summary>
        /// Gets an amount given as text as "$1,234.56"; "$0.00" when it is not a number.
        /// </summary>
        public static string ToAmountFormat(this string amount, bool showCurrencySymbol = true, int decimalPlaces = 2)
        {
            return TryParseNumber(amount, out double value) ? value.ToAmountFormat(showCurrencySymbol, decimalPlaces) : "$0.00";
        }

        /// <summary>
        /// Gets a number given as text as "1,234.5"; "0" when it is not a number.
        /// </summary>
        public static string ToCommaNumberFormat(this string number)
        {
            return TryParseNumber(number, out double value) ? value.ToString("#,##0.##", CultureInfo.InvariantCulture) : "0";
        }

        /// <summary>
        /// Gets a number given as text rounded to a whole number, as "1,235"; "0" when it is not a number.
        /// </summary>
        public static string ToCommaNumberFormatRounded(this string number)
        {
            return TryParseNumber(number, out double value) ? Math.Round(value, MidpointRounding.AwayFromZero).ToString("#,##0", CultureInfo.InvariantCulture) : "0";
        }

        /// <summary>
        /// Gets a rate as "4.25%".
        /// </summary>
        public static string GetRatePercentage(this double rate) => $"{rate.ToString("0.##", CultureInfo.InvariantCulture)}%";

        /// <summary>
        /// Gets the date of a text (such as "20240305" or "05 Mar, 2024"); DateTime.MinValue when it is blank or
        /// not a date.
        /// </summary>
        public static DateTime ToDate(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return DateTime.MinValue;
            }

            return DateTime.TryParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.MinValue;
        }

        /// <summary>
        /// Gets the date in the format; an unset date gives an empty text when emptyWhenUnset.
        /// </summary>
        public static string ToDateString(this DateTime date, string format = "MM/dd/yyyy", bool emptyWhenUnset = true)
        {
            if (emptyWhenUnset && date == DateTime.MinValue)
            {
                return string.Empty;
            }

            return date.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets a date given as text as "MM/dd/yyyy"; the text as it is when it is not a date.
        /// </summary>
        public static string ToDateFormat(this string text)
        {
            DateTime date = text.ToDate();
            return date == DateTime.MinValue ? text : date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
        }

        #endregion

        #region Collections

        /// <summary>
        /// Tells whether the items are there and number at least minCount. With checkForNull, checkIfActive
        /// or isFilterCheckRequire, null items do not count.
        /// </summary>
        public static bool HasValidItem<T>(this IEnumerable<T> items, bool checkForNull = false, bool checkIfActive = false, bool isFilterCheckRequire = false, int minCount = 1)
        {
            if (items == null)
            {
                return false;
            }

            bool skipNullItems = checkForNull || checkIfActive || isFilterCheckRequire;
            return (skipNullItems ? items.Where(item => item != null) : items).Take(minCount).Count() >= minCount;
        }

        /// <summary>
        /// Gets a deep copy of the object, through JSON.
        /// </summary>
        public static T Clone<T>(this T source)
        {
            if (source == null)
            {
                return default;
            }

            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source));
        }

        #endregion

        #region Encryption

        /// <summary>
        /// Encrypts a value sent to the services with the app's key (AES, a random IV before the cipher text,
        /// in Base64), escaped for a URL where asked. Null stays null.
        /// </summary>
        public static string Encrypt(this string value, bool urlEncode = true)
        {
            if (value == null)
            {
                return null;
            }

            using Aes aes = CreateAes();
            aes.GenerateIV();
            byte[] plain = Encoding.UTF8.GetBytes(value);
            byte[] cipher = aes.EncryptCbc(plain, aes.IV);
            string encrypted = Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
            return urlEncode ? Uri.EscapeDataString(encrypted) : encrypted;
        }

        /// <summary>
        /// Decrypts what Encrypt made, unescaping it first where asked. Null stays null.
        /// </summary>
        public static string Decrypt(this string value, bool urlDecode = true)
        {
            if (value == null)
            {
                return null;
            }

            using Aes aes = CreateAes();
            byte[] data = Convert.FromBase64String(urlDecode ? Uri.UnescapeDataString(value) : value);
            byte[] plain = aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16));
            return Encoding.UTF8.GetString(plain);
        }

        #endregion

        #region Private methods

        private static Aes CreateAes()
        {
            if (string.IsNullOrEmpty(AppSettings.EncryptionKey))
            {
                throw new InvalidOperationException("The encryption key setting is not set.");
            }

            Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(AppSettings.EncryptionKey));
            return aes;
        }

        private static bool TryParseNumber(string text, out double value)
        {
            value = 0;
            return !string.IsNullOrWhiteSpace(text)
                && double.TryParse(text.Replace("$", string.Empty).Replace(",", string.Empty).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private static void AddSpan(FormattedString formattedString, string text, int fontSize, Color color, bool bold)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var span = new Span { Text = text, FontSize = fontSize, FontAttributes = bold ? FontAttributes.Bold : FontAttributes.None };
            if (color != null)
            {
                span.TextColor = color;
            }

            formattedString.Spans.Add(span);
        }

        private static void AddHtmlSpans(FormattedString formattedString, HtmlNode node, int fontSize, bool bold)
        {
            foreach (HtmlNode child in node.ChildNodes)
            {
                string name = child.Name.ToLowerInvariant();
                if (child.NodeType == HtmlNodeType.Text)
                {
                    AddSpan(formattedString, WebUtility.HtmlDecode(child.InnerText), fontSize, null, bold);
                }
                else if (name == "br")
                {
                    AddSpan(formattedString, Environment.NewLine, fontSize, null, false);
                }
                else
                {
                    AddHtmlSpans(formattedString, child, fontSize, bold || name == "b" || name == "strong");
                    if ((name == "p" || name == "div") && child.NextSibling != null)
                    {
                        AddSpan(formattedString, Environment.NewLine, fontSize, null, false);
                    }
                }
            }
        }

        #endregion
    }
}
