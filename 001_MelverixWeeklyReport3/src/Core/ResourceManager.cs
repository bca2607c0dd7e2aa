/*
 * Checks a license by contacting an authorization server and comparing downloaded JavaScript
 * resources against MD5 values from an encrypted manifest. A LicenseChecker wraps a shared
 * ServerStatus. It gets its base URL from SetServerUrl, then runs VerifyLicense directly or
 * through StartPeriodicCheck, which does nothing until a URL is set. VerifyLicense first pings a
 * check endpoint, then fetches the manifest, decrypts the text after the first comma into a
 * LicenseManifest, and verifies each ResourceJsFileItem through CheckJsFile and GetStreamByHTTP.
 * Failures are reported by setting ServerStatus.IsLicensedPass to false and storing a message.
 */
using Newtonsoft.Json;
using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Melverix.WeeklyReport3.Api;

namespace Melverix.WeeklyReport3.Core
{
	/// <summary>
	/// Js
	/// </summary>
	public class ResourceJsFileItem
	{
		/// <summary>
		/// 相对路径
		/// </summary>
		public string RelativePath { get; set; }

		/// <summary>
		/// 文件名
		/// </summary>
		public string FileName { get; set; }

		/// <summary>
		/// 文件MD5值
		/// </summary>
		public string MD5 { get; set; }
	}
}
namespace LicenseManifests
{
    /// <summary>
    /// Holds the manifest that VerifyLicense decrypts: a customer id and the list of resource files
    /// with their expected MD5 values.
    /// </summary>
    internal class LicenseManifest
    {
		private List<Melverix.WeeklyReport3.Core.ResourceJsFileItem> _ResourceFiles;

		private string _CustomerId;

		public List<Melverix.WeeklyReport3.Core.ResourceJsFileItem> GetResourceFiles()
		{
			return _ResourceFiles;
		}

		public void SetResourceFiles(List<Melverix.WeeklyReport3.Core.ResourceJsFileItem> value)
		{
			_ResourceFiles = value;
		}

		/// <summary>
		/// 客户ID
		/// </summary>
		public string GetCustomerId()
		{
			return _CustomerId;
		}

		public void SetCustomerId(string value)
		{
			_CustomerId = value;
		}
    }
}
namespace LicenseVerification
{
	/// <summary>
	/// 许可证信息
	/// </summary>
    internal class LicenseChecker
    {
		/// <summary>
		/// 服务器状态数据
		/// </summary>
		private ServerStatus _ServerStatus;

		/// <summary>
		/// 检查授权URL，结尾必须带斜杠
		/// </summary>
		private string _CheckAuthorizeUrl;
            
		/// <summary>
		/// 检查授权是否通过的定时任务
		/// </summary>
		private Timer _Timer;

		/// <summary>
		/// Key passed to CryptographyHelper.RsaDecrypt when VerifyLicense decrypts the manifest
		/// text.
		/// </summary>
		private string _DecryptKey = ResourceStrings.StringLookup.GetString(6772);

		/// <summary>
		/// Keeps a reference to the caller's ServerStatus, so every failure result written here is
		/// visible to whoever holds that object.
		/// </summary>
		public LicenseChecker(ServerStatus Item)
		{
			_ServerStatus = Item;
		}

        public void SetServerUrl(string Item)
		{
			_CheckAuthorizeUrl = Item;

			// 确保URL的结尾一定带斜杠
			if (!_CheckAuthorizeUrl.EndsWith('/'))
			{
				// Added only when the URL lacks a trailing slash, so appending endpoint names and
				// relative file paths produces paths under the base.
				_CheckAuthorizeUrl += ResourceStrings.StringLookup.GetString(8606);
			}
		}
        
		/// <summary>
		/// 创建定时任务，定时任务的线程开启后不可获取线程的引用
		/// </summary>
		public void StartPeriodicCheck()
		{
			// Without a URL no timer is created. Otherwise the first check runs 6000 ms after
			// start, then every 3*60*60*1000 = 10,800,000 ms (three hours).
			if (string.IsNullOrEmpty(_CheckAuthorizeUrl))
			{
				return;
			}

			// 第一个参数：要调用的方法
			// 第二个参数：方法的参数
			// 第三个参数：什么时候执行要调用的方法，单位是毫秒数
			// 第四个参数：方法每次执行之间的时间间隔
			_Timer = new Timer(OnTimer, null, 6000, 3 * 60 * 60 * 1000);
		}

		/// <summary>
		/// 检查许可证
		/// </summary>
		/// <returns></returns>
		public bool VerifyLicense()
		{

			// 先向服务器发送一个检查的请求
			string tempCheckAuthorizeUrl = _CheckAuthorizeUrl + ResourceStrings.StringLookup.GetString(8612);
			// A null stream means GetStreamByHTTP swallowed an exception. In that case the method
			// returns true and ServerStatus is left untouched.
			Stream tempStream = GetStreamByHTTP(tempCheckAuthorizeUrl);
			if (tempStream == null)
			{
				// 如果无法访问的话就返回
				return true;
			}
			// Only reachability of the check endpoint matters here, so its body is discarded.
			tempStream.Dispose();

			// 然后再检查资源文件
			string tempResourceCheckUrl = _CheckAuthorizeUrl + ResourceStrings.StringLookup.GetString(8636);
			Stream tempDataStream = GetStreamByHTTP(tempResourceCheckUrl);
			if (tempDataStream == null)
			{
				// A missing manifest returns false without writing anything to ServerStatus.
				return false;
			}
			try
			{
				StreamReader sr = new StreamReader(tempDataStream);
				string authroizeString = sr.ReadToEnd();
				sr.Close();
				sr.Dispose();

				tempDataStream.Close();
				tempDataStream.Dispose();

				// 获取第一个逗号的位置
				int indexComma = authroizeString.IndexOf(',');
				// 获取第一个逗号之前的字符串做为服务器签名的数据
				string serverSign = authroizeString.Substring(0, indexComma);
				// For "abc,XYZ", serverSign is "abc" and the encrypted part is "XYZ". With no
				// comma, IndexOf gives -1, Substring throws, and control goes to the catch.
				if (serverSign != ResourceStrings.StringLookup.GetString(8682))
				{
					_ServerStatus.IsLicensedPass = false;
					_ServerStatus.LoadLicensedResultMessage = ResourceStrings.StringLookup.GetString(8688);
					return false;
				}
				// 获取除第一个逗号之后的字符串做为本地加密后的数据
				string encrytedLocalString = authroizeString.Substring(indexComma + 1, authroizeString.Length - indexComma - 1);
				// 解密本地数据
				string localString = CryptographyHelper.RsaDecrypt(encrytedLocalString, _DecryptKey);
				// 将本地数据字符串反序列化
				var localData = JsonConvert.DeserializeObject<LicenseManifests.LicenseManifest>(localString);
				if (string.IsNullOrEmpty(localData.GetCustomerId()) || localData.GetResourceFiles() == null)
				{
					_ServerStatus.IsLicensedPass = false;
					_ServerStatus.LoadLicensedResultMessage = ResourceStrings.StringLookup.GetString(8730);
					return false;
				}
				// The manifest's customer id must equal the one already loaded into
				// ServerStatus.LicenseInfo.
				if (localData.GetCustomerId() != _ServerStatus.LicenseInfo.CustomerId)
				{
					_ServerStatus.IsLicensedPass = false;
					_ServerStatus.LoadLicensedResultMessage = ResourceStrings.StringLookup.GetString(8756);
					return false;
				}
				// 循环检查每个JS文件
				foreach (var item in localData.GetResourceFiles())
				{
					// 检查javascript文件MD5，如果文件无法访问或比较到区别则返回false
					bool isEquals = CheckJsFile(item);
					// The first mismatching file ends the loop, so later files are not checked.
					if (!isEquals)
					{
						_ServerStatus.IsLicensedPass = false;
						_ServerStatus.LoadLicensedResultMessage = ResourceStrings.StringLookup.GetString(8784);
						return false;
					}
				}
			}
			catch
			{
				// 若反序列化失败表示文件被串改
				_ServerStatus.IsLicensedPass = false;
				// Any exception in the block above ends here with this single message, whether it
				// comes from parsing, decryption, deserialization or comparison.
				_ServerStatus.LoadLicensedResultMessage = ResourceStrings.StringLookup.GetString(8836);
				return false;
			}
			// True here only after every listed file matched. This path does not set
			// IsLicensedPass to true.
			return true;
		}

		/// <summary>
		/// 检查单个资源文件
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		private bool CheckJsFile(ResourceJsFileItem item)
		{
			// Strips leading backslashes from the caller's item in place, then swaps separators so
			// the relative path can be appended to the base URL.
			if (item.RelativePath.StartsWith('\\'))
			{
				item.RelativePath = item.RelativePath.TrimStart('\\');
			}
			string jsUrl = _CheckAuthorizeUrl + item.RelativePath.Replace(ResourceStrings.StringLookup.GetString(8866), ResourceStrings.StringLookup.GetString(8606));
			Stream tempStream = GetStreamByHTTP(jsUrl);
			if (tempStream == null)
			{
				// 如果JS文件无法访问
				return false;
			}
			// Compared as plain strings, so the manifest's MD5 must use the same format as
			// IOHelper's output.
			string md5 = IOHelper.GetMD5HashFromStream(tempStream);
			return md5 == item.MD5;
		}
            
		/// <summary>
		/// 创建GET方式的HTTP
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		private Stream GetStreamByHTTP(string url)
		{
			try
			{
				// A new HttpClient is created on each call and blocks on GetStreamAsync. Network
				// errors and non-success status codes both end in the catch, which returns null.
				HttpClient http = new HttpClient();
				Task<Stream> tempTask = http.GetStreamAsync(url);
				tempTask.Wait();
				Stream tempStream = tempTask.GetAwaiter().GetResult();
				return tempStream;
			}
			catch
			{
				return null;
			}
		}

		private void OnTimer(object sender)     
		{
			// Runs on a thread-pool thread and ignores the return value. Its results surface only
			// through ServerStatus.
			VerifyLicense();
		}
	}
}
