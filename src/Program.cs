/*
 * Serves HTTP requests one at a time on the prefix given as the first argument, or a local default
 * on port 8080, passing each to one shared HtrhEnter and writing back the string it returns as
 * UTF-8.
 */
using System.Net;
using System.Text;
using MhCommon;

namespace BookingPlatformService
{
    /// <summary>
    /// 服务入口
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// 在监听地址上启动服务，把每个请求交给HtrhEnter处理
        /// </summary>
        /// <param name="args">监听地址，默认 http://localhost:8080/</param>
        public static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://localhost:8080/");
            listener.Start();
            var enter = new HtrhEnter();
            while (true)
            {
                var context = listener.GetContext();
                // Only the exact uppercase method name POST takes the post path; GET, PUT, HEAD
                // and any other method go to the get handler.
                var msg = context.Request.HttpMethod == "POST"
                    ? enter.HandleRequestPost(context.Request, context.Response)
                    : enter.HandleRequestGet(context.Request, context.Response);
                var buffer = Encoding.UTF8.GetBytes(msg);
                context.Response.OutputStream.Write(buffer, 0, buffer.Length);
                context.Response.Close();
            }
        }
    }
}
