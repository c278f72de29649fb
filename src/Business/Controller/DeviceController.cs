/*
 * Reports the machine name, the OS version text and the MAC address of the first network interface
 * that is up, as an anonymous object.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace PeltaLin.Business.Controller
{
	public class DeviceController
	{
		/// <summary>
		/// 机器名、系统版本、第一个已启用网卡的MAC地址
		/// </summary>
		public object GetDeviceInfo()
		{
			// If no interface is up, nic is null and MacAddress is reported as null.
			var nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up);
			return new
			{
				MachineName = Environment.MachineName,
				OSVersion = Environment.OSVersion.ToString(),
				MacAddress = nic == null ? null : nic.GetPhysicalAddress().ToString(),
			};
		}
	}
}
