/*
 * Reads single hardware and operating system identification values through WMI and returns each
 * one as a string, or an empty string whenever the value cannot be read. Most getters delegate to
 * QueryWmi, which queries a Win32_ class and takes one property from the first instance returned.
 * The motherboard serial falls back to a second class when the first yields nothing. The system
 * disk signature instead follows WMI associations from the system drive letter to its partition
 * and then to the physical disk.
 */
namespace LbzTOk
{
	public static class HardwareInfo
	{
		/// <summary>
		/// Only letters, digits and underscores are accepted in the class name before it is
		/// appended to the WQL text, so any other character returns empty without running a query.
		/// Only the first instance returned is read. A missing property ends in the catch-all, as
		/// does any WMI exception, and both return an empty string.
		/// </summary>
		internal static string QueryWmi(string className, string propertyName)
		{
			if(!string.IsNullOrEmpty(className) && !string.IsNullOrEmpty(propertyName))
			{
				foreach(char c in className)
				{
					if(!char.IsLetterOrDigit(c) && c != '_')
						return string.Empty;
				}

				try
				{
					System.Management.ManagementObjectSearcher	searcher = new System.Management.ManagementObjectSearcher("Select * from Win32_" + className);

					using(System.Management.ManagementObjectCollection.ManagementObjectEnumerator	enumerator = searcher.Get().GetEnumerator())
					{
						if(enumerator.MoveNext())
						{
							System.Management.ManagementObject	managementObject = (System.Management.ManagementObject)enumerator.Current;
							return managementObject[propertyName].ToString();
						}
					}
				}
				catch
				{
				}

				return string.Empty;
			}

			return string.Empty;
		}

		public static string GetProcessorId()
		{
			return QueryWmi("Processor", "ProcessorId");
		}

		public static string GetMotherboardProduct()
		{
			string motherboardID = QueryWmi("BaseBoard", "Product");

			return motherboardID;
		}

		public static string GetMotherboardSerial()
		{
			string result = QueryWmi("BaseBoard", "SerialNumber");

			// An empty BaseBoard serial falls back to the IdentifyingNumber of
			// Win32_ComputerSystemProduct.
			if(string.IsNullOrEmpty(result)) result = QueryWmi("ComputerSystemProduct", "IdentifyingNumber");
		
			return result;
		}

		public static string GetVideoController()
		{
			return QueryWmi("VideoController", "Caption");
		}

		public static string GetBiosVersion()
		{
			return QueryWmi("BIOS", "Version");
		}

		public static string GetBiosSerial()
		{
			return QueryWmi("BIOS", "SerialNumber");
		}

		public static string GetSystemDiskSignature()
		{
			string hDiskID = string.Empty;

			try
			{
				// The first character of the system folder path is taken as the drive letter, so
				// C:\Windows\system32 gives C.
				string	systemDrive = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System).Substring(0, 1);

				System.Management.ManagementObject	LogicalDisk		= new System.Management.ManagementObject("Win32_LogicalDisk.DeviceID=\"" + systemDrive.ToUpper() + ":\"");

				if(LogicalDisk != null)
				{
					LogicalDisk.Get();

					// The associations lead from the logical disk to its partitions, and from each
					// partition to its disk drives. When several drives are returned, the
					// signature of the last one seen is kept.
					System.Management.ManagementObjectSearcher	Partition		= new System.Management.ManagementObjectSearcher("ASSOCIATORS OF {Win32_LogicalDisk.DeviceID='" + LogicalDisk["DeviceID"].ToString() + "'} WHERE ResultClass=Win32_DiskPartition");

					if(Partition != null)
					{
						foreach(System.Management.ManagementObject	partition_object in Partition.Get())
						{
							if(partition_object != null)
							{
								System.Management.ManagementObjectSearcher	Drive = new System.Management.ManagementObjectSearcher("ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + partition_object["DeviceID"].ToString() + "'} WHERE resultClass=Win32_DiskDrive");
								
								if(Drive != null)
								{
									foreach(System.Management.ManagementObject	drive_object in Drive.Get())
									{
										if(drive_object != null)
											hDiskID = drive_object["Signature"].ToString();
									}
								}
							}
						}
					}
				}
			}
			catch
			{
			}

			return hDiskID;
		}

		public static string GetOsSerial()
		{
			return QueryWmi("OperatingSystem", "SerialNumber");
		}
	}
}
