/*
 * Lists serial ports and queries Windows Management Instrumentation (WMI) classes.
 * MulGetHardwareInfo runs "select * from" a class named by HardwareEnum and collects one
 * property's string values that contain a given substring. getAllCom uses it on the Name property
 * of Win32_PnPEntity, filtered by "COM", wraps each name in SysComVO and sorts the list with
 * StrComparer. checkPort compares a name against the system's current port names.
 */
using System;
using Valvobex.utils.vo;

using System.Management;

using System.IO.Ports;

using System.Collections;
using System.Collections.Generic;


namespace Valvobex.utils
{
	public class DeviceUtils
	{
        /// <summary>
        /// 硬件枚举
        /// </summary>
        public enum HardwareEnum
        {
            // 硬件
            Win32_Processor,            // CPU 处理器
            Win32_PhysicalMemory,       // 物理内存条
            Win32_Keyboard,             // 键盘
            Win32_PointingDevice,       // 点输入设备，包括鼠标。
            Win32_FloppyDrive,          // 软盘驱动器
            Win32_DiskDrive,            // 硬盘驱动器
            Win32_CDROMDrive,           // 光盘驱动器
            Win32_BaseBoard,            // 主板
            Win32_BIOS,                 // BIOS 芯片
            Win32_ParallelPort,         // 并口
            Win32_SerialPort,           // 串口
            Win32_SerialPortConfiguration,  // 串口配置
            Win32_SoundDevice,          // 多媒体设置，一般指声卡。
            Win32_SystemSlot,           // 主板插槽 (ISA & PCI & AGP)
            Win32_USBController,        // USB 控制器
            Win32_NetworkAdapter,       // 网络适配器
            Win32_NetworkAdapterConfiguration,  // 网络适配器设置
            Win32_Printer,              // 打印机
            Win32_PrinterConfiguration, // 打印机设置
            Win32_PrintJob,             // 打印机任务
            Win32_TCPIPPrinterPort,     // 打印机端口
            Win32_POTSModem,            // MODEM
            Win32_POTSModemToSerialPort,// MODEM 端口
            Win32_DesktopMonitor,       // 显示器
            Win32_DisplayConfiguration, // 显卡
            Win32_DisplayControllerConfiguration,   // 显卡设置
            Win32_VideoController,      // 显卡细节。
            Win32_VideoSettings,        // 显卡支持的显示模式。

            // 操作系统
            Win32_TimeZone,             // 时区
            Win32_SystemDriver,         // 驱动程序
            Win32_DiskPartition,        // 磁盘分区
            Win32_LogicalDisk,          // 逻辑磁盘
            Win32_LogicalDiskToPartition,   // 逻辑磁盘所在分区及始末位置。
            Win32_LogicalMemoryConfiguration, // 逻辑内存配置
            Win32_PageFile,             // 系统页文件信息
            Win32_PageFileSetting,      // 页文件设置
            Win32_BootConfiguration,    // 系统启动配置
            Win32_ComputerSystem,       // 计算机信息简要
            Win32_OperatingSystem,      // 操作系统信息
            Win32_StartupCommand,       // 系统自动启动程序
            Win32_Service,              // 系统安装的服务
            Win32_Group,                // 系统管理组
            Win32_GroupUser,            // 系统组帐号
            Win32_UserAccount,          // 用户帐号
            Win32_Process,              // 系统进程
            Win32_Thread,               // 系统线程
            Win32_Share,                // 共享
            Win32_NetworkClient,        // 已安装的网络客户端
            Win32_NetworkProtocol,      // 已安装的网络协议
            /// <summary>
            /// The text of each member's name becomes the WMI class in MulGetHardwareInfo's query,
            /// so renaming a member changes what is queried.
            /// </summary>
            Win32_PnPEntity
        }


        /// <summary>
        /// An exact, case-sensitive match against SerialPort.GetPortNames, for example "COM3".
        /// </summary>
        public static bool checkPort(string com){
            string[] com_arr = SerialPort.GetPortNames();

            foreach (string port in com_arr){
                if (port == com) return true;
            }

            return false;
        }

        // 多条数据
        public static string[] MulGetHardwareInfo(HardwareEnum hardType, string propKey,string m)
        {
            List<string> strs = new List<string>();
            try
            {
                // hardType.ToString() supplies the enum member's name as the WMI class name.
                using (var searcher = new ManagementObjectSearcher("select * from " + hardType.ToString()))
                {
                    ManagementObjectCollection hardInfos = searcher.Get();
                    foreach (ManagementBaseObject hardInfo in hardInfos)
                    {
                        // Objects whose property value is null are skipped.
                        if (hardInfo.Properties[propKey].Value != null)
                        {
                            string temp = hardInfo.Properties[propKey].Value.ToString();
                            // string.Contains is case-sensitive, and an empty m matches every
                            // value.
                            if (temp.Contains(m)) {

                                strs.Add(hardInfo.Properties[propKey].Value.ToString());        
                            }
                        }
                    }
                }

                return strs.ToArray();
            }
            catch
            {

                // Any exception from the query or from the property lookup returns null instead of
                // a partial array, so callers must check for null.
                return null;
            }
            finally
            {
                strs = null;
            }
        }

        public static ArrayList getAllCom()
        {
            // Matches device display names that contain "COM" anywhere, not bare port names.
            string[] name_arr = MulGetHardwareInfo(HardwareEnum.Win32_PnPEntity, "Name", "COM");

            if (name_arr != null)
            {
                string com_name = "";

                ArrayList com_arr = new ArrayList();

                for (int i = 0; i < name_arr.Length; i++)
                {
                    com_name = name_arr[i];
                    if (com_name == null || com_name.Length == 0) continue;

                    com_arr.Add(new SysComVO(com_name));
                }

                // The order is defined by StrComparer, which compares the SysComVO entries.
                com_arr.Sort(new StrComparer());

                return com_arr;

            }
            else return null;
        }
	}
}
