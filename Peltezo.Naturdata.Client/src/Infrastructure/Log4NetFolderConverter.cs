/*
 * log4net pattern converter that writes the path of the Environment.SpecialFolder named by the
 * converter's Option, matched case-insensitively. An unknown folder name makes Enum.Parse throw.
 */
using System;
using static System.Environment;
using log4net.Util;
using PatternConverter = log4net.Util.PatternConverter;
using PatternString = log4net.Util.PatternString;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    /// <summary>
    /// See: http://logging.apache.org/log4net/release/sdk/log4net.Util.PatternString.html
    /// </summary>
    public class Log4NetFolderConverter : PatternConverter
    {
        protected override void Convert(System.IO.TextWriter writer, object state)
        {
            var folder = (SpecialFolder)Enum.Parse(typeof(SpecialFolder), Option, true);
            writer.Write(GetFolderPath(folder));
        }
    }
}
