/*
 * Always throws, so the base Handler catches it, logs it and answers 406 UNEXPECTED_ERROR with the
 * exception message.
 */
using Nancy;

using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.API;
using System;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.API.v1
{
    public class RestIntentoalError : RestBaseClass<JSonInputV1>
    {
        public RestIntentoalError(NancyModule module) : base(module)
        {
        }

        protected override Response Handle(dynamic p, JSonInputV1 input)
        {
            throw new Exception("Intentional server error");
        }
    }
}
