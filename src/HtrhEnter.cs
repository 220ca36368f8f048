/*
 * Answers HttpListener requests by reading a card number through a native DLL and returning it as
 * JSON. The POST handler reads the whole body as UTF-8 and reads the card when the body contains
 * "type=readCard". The GET handler does the same when the "type" query value equals "readCard". A
 * failure while reading the request gives status 404 and an error string. A failure in the card
 * read is caught separately: it still gives 200, with the exception text in cardno and status 0.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json;
using BookingPlatformService;

namespace MhCommon
{
    /// <summary>
    /// 湖图瑞华门禁设备对接接口
    /// </summary>
    public class HtrhEnter
    {
        #region 湖图瑞华 获取卡号dll方法

        /// <summary>
        /// Native reader call: its int result is passed on as the JSON status, and the out pointer
        /// is read as an ANSI string.
        /// </summary>
        [DllImport("RHReadCard.dll", EntryPoint = "gf_ReadCardNo", CallingConvention = CallingConvention.StdCall)]
        private static extern int gf_ReadCardNo(out IntPtr pCardNo);

        #endregion
        /// <summary>
        /// post请求
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public string HandleRequestPost(HttpListenerRequest request, HttpListenerResponse response)//post请求
        {
            string q = null;
            string msg = string.Empty;
            try
            {
                // Reads in 2048-byte chunks until Read returns 0. A 3000-byte body reads 2048,
                // then 952, then 0, so count ends at 3000.
                List<byte> bytes = new List<byte>();
                byte[] temp = new byte[2048];
                int r = 0;
                int count = 0;
                do
                {
                    r = request.InputStream.Read(temp, 0, temp.Length);
                    count += r;
                    bytes.AddRange(new ArraySegment<byte>(temp, 0, r));

                } while (r != 0);
                q = Encoding.UTF8.GetString(bytes.ToArray(), 0, count);
                // This is a substring test, so "a=1&type=readCard&b=2" also triggers a read.
                if (q.Contains("type=readCard"))
                {
                    try
                    {
                        var nRes = gf_ReadCardNo(out var ptr);
                        var cardno = Marshal.PtrToStringAnsi(ptr);
                        msg = JsonConvert.SerializeObject(new { cardno, status = nRes });
                    }
                    catch (Exception ex)
                    {
                        // A thrown exception is reported with status 0, and its text goes in the
                        // cardno field.
                        msg = JsonConvert.SerializeObject(new { cardno = ex.ToString(), status = 0 });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading the request is answered as 404.
                response.StatusDescription = "404";
                response.StatusCode = 404;
                LogHelper.Error(string.Format("在接收数据时发生错误:{0}", ex.ToString()));
                return string.Format("在接收数据时发生错误:{0}", ex.ToString());
            }

            //如果接收成功，则返回一个HTTP状态码。
            response.StatusDescription = "200";
            response.StatusCode = 200;
            LogHelper.Info(string.Format("接收数据完成:{0},时间：{1}", q.Trim(), DateTime.Now.ToString()));//测试用
            // A body without the readCard marker gets a plain confirmation text instead of JSON.
            return string.IsNullOrEmpty(msg) ? "接收数据完成" : msg;
        }
        /// <summary>
        /// get请求
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public string HandleRequestGet(HttpListenerRequest request, HttpListenerResponse response)
        {
            string msg = string.Empty;
            try
            {
                string type = request.QueryString["type"];
                if (!String.IsNullOrEmpty(type))
                {
                    // Turns the value into bytes with the request's ContentEncoding and decodes
                    // those bytes as UTF-8 before the exact, case-sensitive comparison.
                    type = Encoding.UTF8.GetString(request.ContentEncoding.GetBytes(type));
                }
                if (type == "readCard")
                {
                    try
                    {
                        var nRes = gf_ReadCardNo(out var ptr);
                        var cardno = Marshal.PtrToStringAnsi(ptr);
                        msg = JsonConvert.SerializeObject(new { cardno, status = nRes });
                    }
                    catch (Exception ex)
                    {
                        msg = JsonConvert.SerializeObject(new { cardno = ex.ToString(), status = 0 });
                    }
                }
            }
            catch (Exception ex)
            {
                response.StatusDescription = "404";
                response.StatusCode = 404;
                LogHelper.Error(string.Format("在接收数据时发生错误:{0}", ex.ToString()));
                return string.Format("在接收数据时发生错误:{0}", ex.ToString());
            }

            //如果接收成功，则返回一个HTTP状态码。
            response.StatusDescription = "200";
            response.StatusCode = 200;
            LogHelper.Info(string.Format("接收数据完成:{0},时间：{1}", request.Url, DateTime.Now.ToString()));//测试用
            // Returns an empty string when type is missing or is not readCard.
            return msg;
        }
    }
}
