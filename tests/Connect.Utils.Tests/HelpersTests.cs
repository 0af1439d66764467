/*
 * Checks the small helpers: the Logger's file format and its Current slot, the argument names
 * Guard puts in its exceptions, the language lookup of TechnicalUrls, and BOM removal by XmlUtils.
 */
using System;
using System.Globalization;
using System.IO;
using Xunit;

namespace Connect.Utils.Tests
{
    public class HelpersTests
    {
        [Fact]
        public void Logger_WritesTheMessageBehindItsTimestampWhileCurrent()
        {
            var fileName = Path.GetTempFileName();
            var logger = new Logger();

            logger.Open(fileName);
            // Open makes the logger Logger.Current, and Dispose clears it again.
            Assert.Same(logger, Logger.Current);
            logger.Log("enrolled");
            logger.Dispose();

            Assert.Null(Logger.Current);
            var line = File.ReadAllText(fileName).TrimEnd();
            File.Delete(fileName);
            // A line is the round-trip timestamp, then four spaces, then the message; cutting at
            // the first space and parsing with the "o" format proves the timestamp has no spaces
            // of its own.
            Assert.EndsWith("    enrolled", line);
            DateTime.ParseExact(line.Substring(0, line.IndexOf(' ')), "o", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void Guard_ThrowsWithTheArgumentName()
        {
            Guard.NotNull(new object(), "instrument");
            Guard.NotEmpty("serial", "serialNumber");

            Assert.Equal("instrument", Assert.Throws<ArgumentNullException>(() => Guard.NotNull(null, "instrument")).ParamName);
            Assert.Equal("serialNumber", Assert.Throws<ArgumentNullException>(() => Guard.NotEmpty("", "serialNumber")).ParamName);
        }

        [Fact]
        public void TechnicalUrls_GetUrl_GivesTheLanguagePageOrTheDefault()
        {
            Assert.Equal("https://www.instrument-vendor.example/en/digitalsolutions", TechnicalUrls.GetUrl("en-US"));
            // A blank culture name gets the default address rather than a language page.
            Assert.Equal("https://www.instrument-vendor.example/service/instrument-optimization/digitalsolutions", TechnicalUrls.GetUrl(" "));
        }

        [Fact]
        public void XmlUtils_RemoveXmlHidenChars_RemovesOnlyTheBom()
        {
            Assert.Equal("<Regions />", XmlUtils.RemoveXmlHidenChars("\uFEFF<Regions />"));
            Assert.Equal("<Regions />", XmlUtils.RemoveXmlHidenChars("<Regions />"));
        }
    }
}
