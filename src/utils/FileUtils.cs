/*
 * File-system helpers: name checks, the application directory, file size and extension, directory
 * detection, recursive file listing, reading whole files as bytes, UTF-8 or GB2312 text, writing
 * files after creating the parent folder, and deleting. Most of them swallow errors: they print to
 * the console or return null or 0 instead of throwing.
 */
using System;
using System.Text;

using System.Collections;
using System.IO;

using System.Windows.Forms;

namespace Valvobex.utils
{
	internal class FileUtils
	{



        /// <summary>
		/// 这个命名是否是一个合法的文件名或目录名
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public static bool isValidFileName(string name){
			// Only these nine characters are rejected, so an empty string passes.
			if(name == null)return false;
			
			if(name.IndexOf('\\') >= 0)return false; //文件名中不能含有 \ / ： " ? * < > |
			
			if(name.IndexOf('/') >= 0 )return false;
			
			if(name.IndexOf(':') >= 0)return false; 

			if(name.IndexOf('"') >= 0)return false;

			if(name.IndexOf('?') >= 0)return false;

			if(name.IndexOf('*') >= 0)return false;

			if(name.IndexOf('<') >= 0)return false;

			if(name.IndexOf('>') >= 0)return false;
			
			if(name.IndexOf('|') >= 0)return false;

			return true;

		}

        public static string getAppDir() {
            // A trailing backslash is added so that callers can append a file name directly.
            string tempWDir = Directory.GetParent(Application.ExecutablePath).FullName;//工程目录

            return tempWDir + "\\"; 
        }

        //文件体积
        public static long getSize(string file)
        {
            // File.Exists is false for a directory as well as for a missing path, so both give 0.
            if (File.Exists(file))return new FileInfo(file).Length; 
            return 0;
        }

        public static string getExtend(string filePath) {
            // Takes the text after the last dot: "a.tar.gz" gives "gz". Without a dot, LastIndexOf
            // returns -1 and the whole path comes back.
            return filePath.Substring(filePath.LastIndexOf('.') + 1);
        }

      

        public static bool isDir(string filepath)
        {
            return isDir(new FileInfo(filepath));
        }

        public static bool isDir(FileInfo fi)
        {
           
            // A missing path has every attribute bit set.
            if (fi.Attributes != (FileAttributes)(-1) && (fi.Attributes & FileAttributes.Directory) != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        
        }

		/// <summary>
		/// The same list is passed down the recursion, so every level adds to one result. Each
		/// directory's files come before its subdirectories' files, and a missing dir throws.
		/// </summary>
		public static ArrayList getFiles(string dir, bool allSubFiles = false, ArrayList list = null){
			if(list == null)list = new ArrayList();
			DirectoryInfo path = new DirectoryInfo (dir);
			FileInfo[] files = path.GetFiles ();
			foreach (FileInfo f in files) {
				list.Add(f.FullName);
			
			}

			if (allSubFiles) {
				DirectoryInfo [] dirs=path.GetDirectories();
				foreach (DirectoryInfo p in dirs) {
					getFiles(p.FullName,true,list);
				}

			}
			return list;
		}

        public static void openDir(string dir) 
        {
            if (!Directory.Exists(dir))
            {
                // The directory is created first so that Explorer always has an existing folder to
                // open.
                Directory.CreateDirectory(dir); 
            }

            // The quotes keep paths that contain spaces as a single argument.
            System.Diagnostics.Process.Start("explorer.exe", "\"" + dir + "\"");
        }


        //读取未解密的数据
        public static byte[] readBinaryFile(String path)
        {
            try
            {
                if (!File.Exists(path)) return null;
                

                // Clears read-only and other attributes, and the change stays on the file. This
                // lets the FileStream below, which opens with read-write access by default,
                // succeed on read-only files.
                File.SetAttributes(path, FileAttributes.Normal);
                FileStream fs = new FileStream(path, FileMode.Open);
                fs.Seek(0, SeekOrigin.Begin);
                byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                fs.Close();
                return bytes;
            }
            catch (System.IO.IOException e)
            {
                Console.WriteLine(e.ToString());
            }
            return null;
        }

        public static string readFile(string path) 
        {
            // Null means the file is missing, and "" means readBinaryFile returned null.
            if (!File.Exists(path)) return null;

            byte[] bytes = readBinaryFile(path);
            if (bytes != null) return System.Text.Encoding.UTF8.GetString(bytes);

            return "";
        }

        public static string readGb2312File(String path)
        {
            if (!File.Exists(path)) return null;
            byte[] bytes = readBinaryFile(path);
            if (bytes != null) return System.Text.Encoding.GetEncoding("gb2312").GetString(bytes);

            return "";
        }

		public static void writeFile(string path,string text){
			try{
                // Only backslashes count as separators, and a parent is created only when one
                // appears after index 0.
                int pos = path.LastIndexOf("\\");

                if(pos>0){
                    string parent = path.Substring(0, path.LastIndexOf("\\"));
                    if (!Directory.Exists(parent))
                    {
                        Directory.CreateDirectory(parent);
                    }
                }


                // FileMode.Create overwrites an existing file, truncating it to the new content.
                FileStream fs = new FileStream(path, FileMode.Create);
                byte[] data= System.Text.Encoding.UTF8.GetBytes(text);
                fs.Write(data,0,data.Length);
                
                fs.Flush();
                fs.Close();

			}catch(Exception e){Console.WriteLine(e.ToString());}

        }

        /// <summary>
        /// Same directory handling and overwrite behaviour as the text overload, but writes the
        /// bytes unchanged.
        /// </summary>
        public static void writeFile(string path, byte[] data)
        {
            try
            {
                int pos = path.LastIndexOf("\\");

                if (pos > 0)
                {
                    string parent = path.Substring(0, path.LastIndexOf("\\"));
                    if (!Directory.Exists(parent))
                    {
                        Directory.CreateDirectory(parent);
                    }
                }


                FileStream fs = new FileStream(path, FileMode.Create);
                fs.Write(data, 0, data.Length);

                fs.Flush();
                fs.Close();

            }
            catch (Exception e) { Console.WriteLine(e.ToString()); }

        }


        /**
         * 删除文件
         * @param file
         */

        public static void delFile(string file) 
        {
            try
            {
                // File.Delete does not throw for a missing file, and any other error is ignored
                // here.
                File.Delete(file);
            }
            catch
            { }
        }

	}
}
