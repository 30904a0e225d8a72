using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using MyBox;
using UnityEngine;
using Terrascape.Steamworks;

namespace TerraScape.Connection
{
    public class Connectivity
    {
        /// <summary>
        ///     The standard connection test. Checks for a specific google dns entry.
        /// </summary>
        /// <returns>Returns <see langword="true"/> when there is an internet service provider connection to google.com</returns>
        public static bool DnsTestGoogle()
        {
            // This only checks name resolution; no connection is opened. Any exception counts as
            // offline.
            try
            {
                Dns.GetHostEntry("www.google.com");
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        ///     Tests for an internet connection with a specific host.
        /// </summary>
        /// <param name="url">The url used for connection test. The default url depends on the installed UI culture.</param>
        /// <returns>Returns <see langword="true"/> when the host can be resolved</returns>
        public static bool CheckForInternetConnection(string url = null)
        {
            try
            {
                // Resolving the host inside the try means a bad override or a resolution failure
                // yields false rather than throwing.
                url = GetLocalizedUrl(url);
                // The resolved entry is discarded; only whether resolution succeeded matters.
                Dns.GetHostEntry(url);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static async Task<bool> CheckForInternetConnectionAsync(string url = null)
        {
            try
            {
                url = GetLocalizedUrl(url);
                // Exceptions from the awaited lookup surface here and are caught below, so the
                // task never faults.
                await Dns.GetHostEntryAsync(url);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// When url is null, the TERRASCAPE_CONNECTIVITY_HOST variable overrides the culture
        /// choice. A "fa" or "zh" installed UI culture picks a regional host, and every other
        /// culture picks google. A non-null url is returned unchanged, so full has no effect on it.
        /// With full set, the result is an http URL for web requests; without it, the result is a
        /// bare host name for DNS.
        /// </summary>
        private static string GetLocalizedUrl(string url = null, bool full = false)
        {
            if (url == null)
            {
                CultureInfo culture = CultureInfo.InstalledUICulture;
                // A null culture becomes an empty name, which matches neither prefix and falls
                // through to the default host.
                string cultureName = culture != null ? culture.Name : string.Empty;
                string server = Environment.GetEnvironmentVariable("TERRASCAPE_CONNECTIVITY_HOST");
                if (!string.IsNullOrEmpty(server))
                {
                    url = full ? "http://" + server : server.Split(':')[0];
                }
                else if (cultureName.StartsWith("fa"))
                {
                    url = full ? "http://www.aparat.com" : "www.aparat.com";
                }
                else if (cultureName.StartsWith("zh"))
                {
                    url = full ? "http://www.baidu.com" : "www.baidu.com";
                }
                else
                {
                    url = full ? "http://www.google.com" : "www.google.com";
                }
            }
            return url;
        }
        private static string GetStandardUrl(string url = null, bool full = false)
        {
            if (url == null)
            {
                url = full ? "http://www.google.com" : "www.google.com";
            }
            return url;
        }

        /// <summary>
        ///     Tests for an internet connection with the standardized google endpoint.
        /// </summary>
        /// <returns>Returns <see langword="true"/> when there is an internet service provider connection to google.com on specific port 80</returns>
        public static bool TcpSocketTestGoogle()
        {
            try
            {
                // Create a TCP client to an external server, which usually has 100% uptime, like (www.google.com). Should be on port 80.
                TcpClient client = new("www.google.com", 80);
                // If there is no error, meaning no exception was thrown, we have a connection.
                // Good practie to close the connection.
                client.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Tests for an internet connection with standardized google endpoint IP.
        /// </summary>
        /// <returns>Returns <see langword="true"/> when there is an internet service provider connection to google.com on specific IP: 208.69.34.231.</returns>
        public static bool PingTestGoogle()
        {
            Ping myPing = new();
            // Using the ip is the standard here not as a website.
            // No dns test needed!
            const string ip = "208.69.34.231"; // Google.
            try
            {
                // The address literal skips DNS. A timeout after 1000 ms returns a non-success
                // reply instead of throwing. Only PingException is caught, so other exceptions
                // reach the caller.
                PingReply reply = myPing.Send(IPAddress.Parse(ip), 1000);

                if (reply != null && reply.Status == IPStatus.Success)
                {
                    return true;
                }
                return false;
            }
            catch (PingException)
            {
                return false;
            }
        }

        /// <summary>
        /// Check connection by pinging for stackoverflow endpoint.
        /// </summary>
        /// <returns><see langword="true"/> when there is an internet service provider connection to "stackoverflow.com".</returns>
        public static async Task<bool> SendPingStackOverflow()
        {
            Ping ping = new();
            try
            {
                // Due to changes in ping API in .NET 3 and above, having async tasks are a tad different
                const string hostName = "stackoverflow.com";
                // The host name is resolved by the ping call itself, and the default timeout
                // applies.
                PingReply reply = await ping.SendPingAsync(hostName);
                Debug.Log($"Ping status for ({hostName}): {reply.Status}");
                if (reply != null && reply.Status == IPStatus.Success)
                {
                    Debug.Log($"Address: {reply.Address}");
                    Debug.Log($"Roundtrip time: {reply.RoundtripTime}");
                    // Options can be null, in which case the TTL is logged as empty.
                    Debug.Log($"Time to live: {reply.Options?.Ttl}");
                    return true;
                }
                return false;
            }
            catch (PingException)
            {
                return false;
            }
            finally
            {
                // Disposal runs on every path, including failed pings.
                ping?.Dispose();
            }
        }


        /// <summary>
        /// The deprecated nist TcpProtocol alternative to ping nist server, read out the answer and return
        /// it in a <see cref="DateTime"/> object this will be in local time.
        /// </summary>
        /// <returns>Local time.</returns>
        public static DateTime GetNistTimeTcp()
        {
            try
            {
                // Create a TCP client to the NIST time server using the Daytime Protocol.
                TcpClient client = new("time.nist.gov", 13);

                // Read the result into a stream.
                using StreamReader sr = new(client.GetStream());
                string mesg = sr.ReadToEnd();   // Read to the end.
                // The 17 characters taken are exactly "yy-MM-dd HH:mm:ss" (8 + 1 + 8).
                // AssumeUniversal without AdjustToUniversal converts the parsed UTC value to local
                // time.
                return DateTime.ParseExact(mesg.Substring(7, 17), "yy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeUniversal);
            }
            catch (Exception)
            {
                // Any failure, whether connecting, a short reply or a parse error, returns the
                // machine clock, so callers cannot tell it apart from a server time.
                return DateTime.Now;
            }
        }

        /// <summary>
        /// The http nist alternative to ping nist server, read out the answer and return
        /// it in a <see cref="DateTime"/> object this will be in GMT.
        /// </summary>
        /// <returns>GMT Time.</returns>
        public static DateTime? GetNistTime()
        {
            try
            {
                // Gets the response from the webrequest.
                using WebResponse response = WebRequest.Create(GetLocalizedUrl(null, true)).GetResponse();
                // Gets the date header and its parse into a databel
                return DateTime.ParseExact(response.Headers["date"],
                    "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
                    CultureInfo.InvariantCulture.DateTimeFormat,
                    DateTimeStyles.AssumeUniversal);
            }
            catch (WebException)
            {
                return null;
            }
        }

        /// <summary>
        /// The check for time.
        /// </summary>
        /// <param name="start">
        /// The start.
        /// </param>
        /// <param name="end">
        /// The end.
        /// </param>
        /// <returns>
        /// Checks if the time is no during given periode
        /// </returns>
        public static async Task<bool> IsWithinTimeRange(DateTime start, DateTime end)
        {
            // If no time could be fetched, the result is false, never a check against the local
            // clock.
            DateTime? currentTime = await GetNistTimeAsync();

            return currentTime.HasValue && currentTime.Value.InRangeInclusive(start, end);
        }
        /// <summary>
        /// The check for time.
        /// </summary>
        /// <param name="start">
        /// The start.
        /// </param>
        /// <param name="end">
        /// The end.
        /// </param>
        /// <returns>
        /// Checks if the time is no during given periode
        /// </returns>
        public static async Task<bool> IsWithinTimeRange(DateTimeOffset start, DateTimeOffset end)
        {
            // The fetched local DateTime converts implicitly to a DateTimeOffset carrying the
            // local offset.
            DateTimeOffset? currentTime = await GetNistTimeAsync();

            return currentTime.HasValue && currentTime.Value.InRangeInclusive(start, end);
        }

        /// <summary>
        /// The check for time.
        /// </summary>
        /// <param name="start">
        /// The start.
        /// </param>
        /// <param name="end">
        /// The end.
        /// </param>
        /// <returns>
        /// Checks if the time is no during given periode
        /// </returns>
        public static async Task<bool> IsWithinTimeRangeUTC(DateTimeOffset start, DateTimeOffset end)
        {
            DateTimeOffset? currentTime = await GetNistTimeAsyncUTC();

            return currentTime.HasValue && currentTime.Value.InRangeInclusive(start, end);
        }

        #region Nist Getter Task Async

        /// <summary>
        /// The async http nist alternative to check for the current time, read out the answer and return
        /// it in a <see cref="DateTime"/> object this will be in local time.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/> with the current time.
        /// </returns>
        public static async Task<DateTime?> GetNistTimeAsync()
        {
            try
            {
                // Gets the response from the webrequest.
                using WebResponse response = await WebRequest.Create(GetLocalizedUrl(null, true)).GetResponseAsync();
                // Gets the date header and its parse into a databel
                return DateTime.ParseExact(response.Headers["date"],
                    "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
                    CultureInfo.InvariantCulture.DateTimeFormat,
                    DateTimeStyles.AssumeUniversal);
            }
            catch (WebException)
            {
                return null;
            }
        }


        /// <summary>
        /// The async http nist alternative to check for the current time, read out the answer and return
        /// it in a <see cref="DateTime"/> object this will be in UTC time.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/> with the current time.
        /// </returns>
        public static async Task<DateTimeOffset?> GetNistTimeAsyncUTC()
        {
            try
            {
                // Gets the response from the webrequest.
                using WebResponse response = await WebRequest.Create(GetLocalizedUrl(null, true)).GetResponseAsync();
                // Gets the date parse into a dateOffset which is an alternative to time zones
                // and changing this takes a bit more code.
                DateTimeOffset offset = DateTimeOffset.ParseExact(response.Headers["date"],
                    "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
                    CultureInfo.InvariantCulture.DateTimeFormat,
                    DateTimeStyles.AssumeUniversal);

                // Returns UTC by default.

                return offset.ToUniversalTime();
            }
            catch (WebException)
            {
                return null;
            }
        }

        #endregion
        public static bool PlatformConnectivity()
        {
            // This reports platform readiness only, not network reachability. Both conditions must
            // hold.
            return SteamManager.IsSteamProject && SteamManager.Initialized;
        }
    }
}
