/*
 * Shape of the server's JSON reply, filled by Json.NET; GetErrorCode reads only its code field.
 */
using System;

namespace Evolution.Web
{
    public class WSResponse
    {
        public StatusCode code;
        public Int32 servertime;
        public String status;
        public object data;

        public override string ToString()
        {
            return string.Format("Code: {0}, Status: {1}, ServerTime: {2}", code, status, servertime);
        }
    }
}
