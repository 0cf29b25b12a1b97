/*
 * Issues and checks machine-bound licenses: a machine key is built by hashing the client ID with
 * the hardware UUID or OS serial number, and Exec dispatches on a tab-delimited tag prefix.
 * GetReqKey encrypts the ID, machine key and caller tag with the embedded RSA public key,
 * RegisterLicense verifies a supplied key through Check before storing it in the per-ID key file,
 * and any other input gets a random suffix only if the stored license still verifies. Every
 * outcome, including error strings shaped as code, tab, message, goes out through the Chk event
 * rather than a return value.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Management;

namespace Jalralor.Bravaza
{
    public class Bravaza
    {
        private int _id;
        /// <summary>
        /// Folder shared by the title file Ls{id}.dt and the key file Ls{id}_key.dt; set once in
        /// the constructor and read by Exec and GetLKey.
        /// </summary>
        private string _lpath;

        /// <summary>
        /// 需要鉴权时发生 执行方传递可以发送到相关端的结果
        /// </summary>
        public event Action<string> Chk;

        /// <summary>
        /// 类的构造
        /// </summary>
        /// <param name="id">服务器配置的客户ID</param>
        /// <param name="title">客户端程序名 不需要时传递空字符串 之后通过Exec方法GetLicenseTitle部分可以取得</param>
        public Bravaza(int id, string title="")
        {
            _id = id;
			_lpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),"Bravaza_dt","lst");
			if(title != "")
			{
	            var lfile = Path.Combine(_lpath, string.Format("Ls{0}.dt", this._id));
	            if(!Directory.Exists(_lpath))
	            {
	            	Directory.CreateDirectory(_lpath);
	            }
	            if(!File.Exists(lfile))
	            {
		            string[] data = {
		            	_id.ToString(),
		            	title
		            };
		            File.WriteAllLines(lfile, data, Encoding.UTF8);
	            }
			}
        }

        /// <summary>
        /// 从客户端发送上来的执行代码 (标签+引用参数)
        /// </summary>
        /// <param name="s">客户端发送上来的执行代码</param>
        public void Exec(string s)
        {
        	string result = "";
            if (s.StartsWith("\tGetLicenseTitle\t")) {
            	var lfile = Path.Combine(_lpath, string.Format("Ls{0}.dt", this._id));
            	if (File.Exists(lfile)) {
	            	// Null when the file has fewer than two lines and empty when the file is
	            	// missing, so Chk can receive either.
	            	result = 
	            		File.ReadLines(lfile, Encoding.UTF8)
	            			.ElementAtOrDefault(1);
            	}
            }
            else if (s.StartsWith("\tGetReqKey\t")) {
                string tag = s.Substring("\tGetReqKey\t".Length);
                using (RSACryptoServiceProvider rsaEncrypter = new RSACryptoServiceProvider())
                {
                    string pkey = GetPKey();
                    rsaEncrypter.FromXmlString(pkey);
                	// The machine key is base64 and contains no tab, so the three tab-separated
                	// fields stay distinct.
                	string lkey = string.Format("{0}\t{1}\t{2}",_id, GetMKey(), tag);
                    byte[] plainBytes = Encoding.UTF8.GetBytes(lkey);
                    result = Convert.ToBase64String(
                        rsaEncrypter.Encrypt(plainBytes, RSAEncryptionPadding.Pkcs1));
                }
            }
            else if (s.StartsWith("\tRegisterLicense\t")) {
                string lkey = s.Substring("\tRegisterLicense\t".Length);
				// Check returns an empty string on success; the key file is written only after
				// verification, so a rejected key leaves any earlier stored key in place.
				result = Check(lkey);
				if(result == "")
				{
	            	var lfile = Path.Combine(_lpath, string.Format("Ls{0}_key.dt", this._id));
	            	File.WriteAllText(lfile, lkey, Encoding.UTF8);
					result = "success";
				}
            }
            else {
				const string chars = "1234567890abcdefghijklmnopqrstuvwxyz+-*";
				string tag = Convert.ToString(s);
                if (tag.Length < 5) {
					throw new ArgumentException("Parameter must be at least 5 characters");
                }
				using (var rng = RandomNumberGenerator.Create())
				{
					// The draw is always five characters and the tag at least five, so StartsWith
					// is true only when the tag equals the draw exactly, which forces a redraw.
					while(result == "" || result.StartsWith(tag)) {
						result = new string(Enumerable.Repeat(chars, 5)
								.Select(x => x[NextIndex(rng, x.Length)]).ToArray());
					}
				}
				// The sentinel makes Check verify the stored key; on failure its error string
				// replaces the tag plus suffix.
				string chk = Check("\0");
				result = chk == "" ? tag + result : chk;
            }
            Chk?.Invoke(result);
        }

        /// <summary>
        /// 进行认证检索 无条件
        /// </summary>
        /// <returns>确认结果</returns>
        /// <param name="specifiedLKey">指定许可证密钥。未指定时使用软件保存的许可证密钥</param>
        private string Check(string specifiedLKey = "\0")
        {
            string pkey = GetPKey();
        	// The "\0" sentinel selects the stored key file, so an empty string passed in is
        	// reported as unlicensed rather than read from disk.
        	string lkey = specifiedLKey == "\0" ? GetLKey() : specifiedLKey;
        	string mkey = GetMKey();

            if (lkey == "") {
                return "1\tライセンスが認証されていません。";
            }
            using (SHA256 sha256 = SHA256.Create())
            using (RSACryptoServiceProvider rsaEncrypter = new RSACryptoServiceProvider())
            {
                rsaEncrypter.FromXmlString(pkey);
                try
                {
                    string[] lkeyParts = lkey.Replace("\r\n", "\n").Split('\n');
                    // The signature covers machine key plus expiry, so a key from another machine
                    // or with an edited expiry fails verification.
                    string lkeyA = string.Format("{0}{1}", mkey, lkeyParts[2]);
                    string lkeyB = lkeyParts[1];

                    if(!rsaEncrypter.VerifyData(
                        Encoding.UTF8.GetBytes(lkeyA),
                        Convert.FromBase64String(lkeyB),HashAlgorithmName.SHA256,RSASignaturePadding.Pkcs1)) {
                        return "2\tライセンス認証が正しくありません。";
                    }

                    //有効期限がある場合 指定时区比较
                    if(lkeyParts[2] != "") {
                        //时区指定 暂定为东京本地时间
                        TimeZoneInfo timezone = TimeZoneInfo.FindSystemTimeZoneById("Tokyo Standard Time");
                        //当前时间获取
                        DateTime nowTime = TimeZoneInfo.ConvertTime(DateTimeOffset.Now, timezone).DateTime;
                        //与认证日期进行对比
                        if(lkeyParts[2].CompareTo(nowTime.ToString("yyyyMMddHHmm")) < 0) {
                            // The comparison is ordinal on text, so it orders correctly only for a
                            // 12-digit yyyyMMddHHmm expiry; an expiry equal to the current minute
                            // still passes.
                            return "3\tライセンスの有効期限を過ぎています。";
                        }
                    }
                }
                catch(Exception ex) {
                    // Bad base64, a short key or a missing time zone all end here as code 99 with
                    // the exception message.
                    return "99\t" + ex.Message;
                }
            }
			return "";
        }

    	private string GetPKey()
    	{
			string result = "";
            // Only positive IDs get the key; otherwise the result stays empty.
            if (0 < _id) {
                result = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}",
				        "<RSAKeyValue>",
				        "<Modulus>3wet8p1q/WSvHIJB6FBbXl/h7SKCD",
				        "jiquqI2Ewz4dSYT2oPWloRJJbYMeDKaoX4EbPR",
				        "HjEt5XQLuVSMxo/uidAcaXCA8zdJf6XMauLk1o",
				        "Mbz3SfIM5XgyvNQIuLdwtceqv6g75mWrwjPK6b",
				        "49ch131p2HxCguG+mJnQH/ucPaTE=</Modulus>",
				        "<Exponent>AQAB</Exponent>",
				        "</RSAKeyValue>"
				    );
            }
            return result;
    	}

    	private string GetLKey()
    	{
			string result = "";
            var lkeyfile = Path.Combine(_lpath, string.Format("Ls{0}_key.dt", this._id));
            if (File.Exists(lkeyfile)) {
                result = File.ReadAllText(lkeyfile, Encoding.UTF8);
            }
            return result;
    	}

    	private string GetMKey()
    	{
			string mid = "";
            if (mid == "") {
            	mid = GetMcProperty("Win32_ComputerSystemProduct", "UUID");
            }
            if (mid == "") {
            	mid = GetMcProperty("Win32_OperatingSystem", "SerialNumber");
            }
            if (mid == "") {
            	mid = "-";
            }
            using(SHA256 sha256 = SHA256.Create())
            {
            	// For ID 7 and UUID U the hashed text is "7_U"; the 32-byte SHA-256 digest becomes
            	// 44 base64 characters.
            	mid = string.Format("{0}_{1}", _id, mid);
                mid = Convert.ToBase64String(
                	sha256.ComputeHash(Encoding.UTF8.GetBytes(mid)));
            }
			return mid;
    	}

    	private static int NextIndex(RandomNumberGenerator rng, int max)
    	{
            byte[] b = new byte[1];
            // For max 39: 256 % 39 is 22, so limit is 234; bytes 234 to 255 are redrawn, leaving
            // six byte values per index and no bias.
            int limit = 256 - (256 % max);
            do {
                rng.GetBytes(b);
            } while (b[0] >= limit);
            return b[0] % max;
    	}

    	/// <summary>
    	/// Returns the first non-empty trimmed value of the property across all WMI instances of
    	/// the class, or an empty string if none has one.
    	/// </summary>
    	private string GetMcProperty(string className, string key)
    	{
            using (var mc = new ManagementClass(className))
            using (var mos = mc.GetInstances())
            {
                foreach (var mo in mos)
                {
                    using (mo)
                    {
                        string tmpMid = Convert.ToString(mo[key]).Trim();
                        if (tmpMid != "")
                        {
                            return tmpMid;
                        }
                    }
                }
            }
            return "";
    	}
    }
}
