/*
 * Process and system helpers: an administrator check, a TCP listening-port check, starting
 * programs through WinExec or Process, a startup entry under HKEY_LOCAL_MACHINE's Run key,
 * relaunching through a self-deleting batch file, stopping console processes with Ctrl+C, and
 * running commands through cmd.exe. runAndRet gathers its output in the shared _output field
 * through two event handlers.
 */
using System;
using System.Diagnostics;

using System.Runtime.InteropServices;

using System.IO;

using System.Security.Principal;

using System.Net;
using System.Net.NetworkInformation;

using System.Text;


using Microsoft.Win32;

namespace Valvobex.utils
{
	internal class RunUtils
	{
		[DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
		public static extern uint WinExec(string lpCmdLine, uint uCmdShow);

       

		public static bool isManager() {

			WindowsIdentity wi = WindowsIdentity.GetCurrent();

			WindowsPrincipal wp = new WindowsPrincipal(wi);

			// Under UAC this is false unless the process runs elevated.
			return wp.IsInRole(WindowsBuiltInRole.Administrator);

		}

        public static bool PortInUse(int port)
        {
            bool inUse = false;

            IPGlobalProperties ipProperties = IPGlobalProperties.GetIPGlobalProperties();
            // Only TCP listeners are checked, so UDP ports and outgoing connections do not count.
            IPEndPoint[] ipEndPoints = ipProperties.GetActiveTcpListeners();

            foreach (IPEndPoint endPoint in ipEndPoints)
            {
                if (endPoint.Port == port)
                {
                    inUse = true;
                    break;
                }
            }

            return inUse;
        }

		public static void run(string file)
		{
			
			 // 0 is SW_HIDE, so the program starts without a visible window.
			 WinExec(file,0); //0 无窗口， 1 显示窗口


		}


		/// <summary>
		/// 路径  参数
		/// </summary>
		/// <param name="file"></param>
		/// <param name="arguments"></param>
		/// <returns>启动的进程</returns>
		public static Process run(string file,string arguments,bool outData=false) {
			
            ProcessStartInfo startInfo = new ProcessStartInfo();
			startInfo.FileName = file;
            if(arguments!=null && arguments.Length>0)
			    startInfo.Arguments = arguments;
            
            startInfo.RedirectStandardOutput = outData;
            // Redirecting standard output requires UseShellExecute to be false, or Process.Start
            // throws.
            if (outData) startInfo.UseShellExecute = false;

            return Process.Start(startInfo);



		}

        ///
        /// 设置程序开机自启动
        ///
        /// 应用程序的完整路径
        /// 是否开机自启动
        /// 设置操作是否成功
        public static bool SetAutoRun(string fileName,bool isAutoRun)
        {
            bool flag = true;
            RegistryKey reg = null;
            try
            {
                if (!File.Exists(fileName))
                    throw new Exception("该文件不存在!");

                // The value name is the file-name part, so "C:\app\x.exe" is stored as "x.exe" and
                // two executables with that name share one entry.
                string name = fileName.Substring(fileName.LastIndexOf(@"\") + 1);

                // Writing to HKEY_LOCAL_MACHINE needs administrator rights; a failure lands in the
                // catch and returns false.
                reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                if (reg == null)
                    reg = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
                if (isAutoRun)
                    reg.SetValue(name, fileName);
                else
                    reg.DeleteValue(name, false);
            }
            catch
            {
                flag= false;
               
            }
            finally
            {
                if (reg != null)
                    reg.Close();
            }
            return flag;
        }
        //启动Exe后退出CMD
        public static void runExeAndExit(string exeFile,string canshu=null)
        {
            string _strPath = System.IO.Directory.GetCurrentDirectory();
            String bat_path = _strPath + @"\a.bat";
            using (System.IO.StreamWriter newWriter = new System.IO.StreamWriter(bat_path, false, Encoding.Default))
            {
                // The batch file starts the executable with an empty window title (the "" argument
                // to start), and "del %0" then deletes the batch file itself. canshu is appended
                // unquoted.
                newWriter.Write(string.Format("start \"\" \"{0}\" " + (canshu!=null?canshu:"") + "\r\ndel %0\r\n", exeFile));
            }
            WinExec(bat_path, 0);
            // This process exits at once while the batch file runs on its own.
            System.Environment.Exit(0);
        }


        [DllImport("Kernel32.dll")]
        private static extern bool GenerateConsoleCtrlEvent(int dwCtrlEvent, int dwProcessGroupId);

        [DllImport("Kernel32.dll")]
        private static extern bool SetConsoleCtrlHandler(IntPtr handlerRoutine, bool add);

        [DllImport("Kernel32.dll")]
        private static extern bool AttachConsole(int dwProcessId);

        public static void closeCMD(Process p)
        {
            // Attaching to the target's console and then ignoring Ctrl+C in this process lets the
            // CTRL_C_EVENT sent to process group 0 reach every process on that console. The
            // handler is restored after 10 ms, then Kill and Close run as a fallback, with their
            // errors ignored.
            AttachConsole(p.Id);
            SetConsoleCtrlHandler(System.IntPtr.Zero, true);
            GenerateConsoleCtrlEvent(0, 0);
            System.Threading.Thread.Sleep(10);
            SetConsoleCtrlHandler(System.IntPtr.Zero, false);
            try
            {
                p.Kill();
            }
            catch
            {
            }
            try
            {
                p.Close();
            }
            catch
            {
            }
        }


        /**
         * 执行并获取控制台输出
         * @param cmd
         * @param arguments
         * @return
         */

        private static string _output=""; 
       	/// <summary>
       	/// Runs one command line in a hidden cmd.exe, writes "exit" after it and waits, then
       	/// returns stdout and stderr as one string. The lines are joined without separators.
       	/// </summary>
       	public static string runAndRet(string cmd,string arguments) {			
            Process p = new Process();
			p.StartInfo.FileName = "cmd.exe";
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.RedirectStandardInput = true;
			
			p.StartInfo.RedirectStandardOutput = true;
			p.StartInfo.RedirectStandardError = true;
			p.StartInfo.CreateNoWindow = true;
	
		    p.OutputDataReceived += new DataReceivedEventHandler(P_OutputDataReceived);
		    p.ErrorDataReceived += new DataReceivedEventHandler(P_ErrorDataReceived);
	
			p.Start();
	
			// _output is static, so concurrent calls mix their output together.
			_output="";
	
			// _output is reset before asynchronous reading starts, so no output event can arrive
			// before the reset.
			p.BeginOutputReadLine();
            p.BeginErrorReadLine();
	
			p.StandardInput.WriteLine(cmd+" "+arguments+ "\r\n");
	
			p.StandardInput.AutoFlush=true;
            
			p.StandardInput.WriteLine("exit\r\n");
			p.StandardInput.AutoFlush=true; 
            // The WaitForExit overload without a timeout also waits until the asynchronous output
            // handlers have finished.
            p.WaitForExit();

            return _output;
        }


        private static void P_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // e.Data is null at the end of a stream, and appending null adds nothing.
            _output += e.Data;
        }

        private static void P_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            _output += e.Data;
        }



        /// <summary>
        /// Starts a hidden cmd.exe, sends one command and returns the running process without
        /// reading its output. The caller owns the process and its redirected streams, and closeCMD
        /// can stop it.
        /// </summary>
        public static Process runCMD(string cmd)
        {
            Process p = new Process();//建立外部调用(此处为cmd.exe)

            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.UseShellExecute = false;    //是否使用操作系统shell启动

			p.StartInfo.RedirectStandardInput = true;
			p.StartInfo.RedirectStandardOutput = true;
			p.StartInfo.RedirectStandardError = true;
			p.StartInfo.CreateNoWindow = true;  //不显示程序窗口
              
              
            p.Start();//启动程序


            p.StandardInput.WriteLine(cmd + "\r\n");
            p.StandardInput.AutoFlush = true;
            return p;

        }

    }
}
