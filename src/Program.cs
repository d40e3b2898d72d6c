/*
 * Prints each network adapter's name, status, MAC, gateways, addresses and masks, then the public
 * address fetched over HTTP. Addresses collected along the way are checked against ranges from the
 * "excludeIpRange" app setting. Those ranges are read first into two parallel lists of starts and
 * ends. Each IPv4 address lying strictly inside any range is printed once as a suggestion with its
 * last octet moved.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Configuration;

namespace LocalNetworkInfo {
	internal class Program {
		private static void Main(string[] args) {
			List<IPAddress> assignedIp = new List<IPAddress>();
			List<IPAddress> fromIp = new List<IPAddress>();
			List<IPAddress> toIp = new List<IPAddress>();
			List<IPAddress> suggestedIp = new List<IPAddress>();

			// fromIp[i] and toIp[i] together form one range, and GetExcludeIpRange adds to both
			// lists or neither, so the indices stay aligned.
			GetExcludeIpRange(ref fromIp,ref toIp);

			NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
			for (int i = 0;i < adapters.Length;i++) {
				NetworkInterface networkInterface = adapters[i];
				Console.WriteLine(networkInterface.Name);

				Console.WriteLine("  Operational Status ............ : {0}",networkInterface.OperationalStatus);
				Console.WriteLine("  MAC ........................... : {0}",networkInterface.GetPhysicalAddress());
				foreach (GatewayIPAddressInformation gatewayAddress in networkInterface.GetIPProperties().GatewayAddresses) {
					Console.WriteLine("  Gateway ....................... : {0}",gatewayAddress.Address);
				}
				foreach (UnicastIPAddressInformation unicastInformation in networkInterface.GetIPProperties().UnicastAddresses) {
					Console.WriteLine("  IP Addresses .................. : {0}",unicastInformation.Address);
					Console.WriteLine("  Mask .......................... : {0}",unicastInformation.IPv4Mask);
					if (unicastInformation.Address.ToString() != "127.0.0.1") assignedIp.Add(unicastInformation.Address);
				}

				Console.WriteLine();
			}

			Console.WriteLine();
			Console.WriteLine("  Outside IP (WAN) ............... : {0}",GetOutsideIp());

			foreach (IPAddress ipAddress in assignedIp) {
				if (ipAddress.AddressFamily != AddressFamily.InterNetwork) continue;
				for (int i = 0;i < fromIp.Count;i++) {
					if (fromIp[i].AddressFamily != AddressFamily.InterNetwork || toIp[i].AddressFamily != AddressFamily.InterNetwork) continue;
					if (BinaryPrimitives.ReadUInt32BigEndian(fromIp[i].GetAddressBytes()) < BinaryPrimitives.ReadUInt32BigEndian(ipAddress.GetAddressBytes()) && BinaryPrimitives.ReadUInt32BigEndian(ipAddress.GetAddressBytes()) < BinaryPrimitives.ReadUInt32BigEndian(toIp[i].GetAddressBytes())) {
						if (!suggestedIp.Contains(ipAddress)) {
							suggestedIp.Add(ipAddress);
						}
					}
				}
			}

			foreach (IPAddress ipAddress in suggestedIp) {
				Byte[] ipBytes = ipAddress.GetAddressBytes();
				// The last octet is shifted to suggest a neighbouring address: 5 becomes 15, 20
				// becomes 120, and 200 becomes 100, so it stays within an octet.
				Console.WriteLine("  Suggested IP(s) ................ : {0}.{1}.{2}.{3}",ipBytes[0],ipBytes[1],ipBytes[2],ipBytes[3] <= 10 ? ipBytes[3] + 10 : ipBytes[3] <= 155 ? ipBytes[3] + 100 : ipBytes[3] - 100);
			}
			Console.WriteLine();
			Console.WriteLine("Press any key to close this window.");
			// Blocks until a key is pressed so the console window stays open.
			Console.ReadKey();
			Console.WriteLine();
		}

		private static void GetExcludeIpRange(ref List<IPAddress> fromIp,ref List<IPAddress> toIp) {
			char[] separator = new[] { ',' };
			char[] ipRangeSeparator = new[] { '-' };

			String excludeIpRange = ConfigurationManager.AppSettings["excludeIpRange"];
			var ipRanges = excludeIpRange.Split(separator,StringSplitOptions.RemoveEmptyEntries);
			foreach (var range in ipRanges) {
				var extractedRange = range.Split(ipRangeSeparator);
				// Entries without exactly one '-' or with a side that fails to parse are skipped
				// silently. IPv6 ranges are kept but ignored by Main.
				if (extractedRange.Count() == 2) {
					IPAddress addr;
					if (IPAddress.TryParse(extractedRange[0].Trim(),out addr)) {
						if (IPAddress.TryParse(extractedRange[1].Trim(),out addr)) {
							fromIp.Add(IPAddress.Parse(extractedRange[0].Trim()));
							toIp.Add(IPAddress.Parse(extractedRange[1].Trim()));
						}
					}
				}
			}
		}

		/// <summary>
		/// Sends a GET to a fixed address and returns the response body unchanged as the outside
		/// address. Any failure is printed in full and yields an empty string, which Main prints as
		/// a blank value.
		/// </summary>
		private static String GetOutsideIp() {
			try {
				String URLString = "http://myip.example/spinneret/myip.aspx";

				Uri URL = new Uri(URLString);
				WebRequest WReq = WebRequest.Create(URL);
				WReq.Method = "GET";
				WReq.ContentType = "application/x-www-form-urlencoded";
				WReq.UseDefaultCredentials = true;

				using WebResponse WResp = WReq.GetResponse();

				using Stream respData = WResp.GetResponseStream();

				using StreamReader sRead = new StreamReader(respData);

				String Response = sRead.ReadToEnd();

				sRead.Close();
				respData.Close();
				WResp.Close();

				return Response;
			} catch (Exception ex) {
				Console.WriteLine(ex.ToString());
				return String.Empty;
			}
		}
	}
}
