/*
 * Carries one request string, starting empty rather than null, for a handler to read or set.
 */
using System;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class RequestStringArg
    {
        public RequestStringArg()
        {
        }

        public String Request
        {
            get { return request; }
            set { request = value; }
        }

        String request = "";
    }
}
