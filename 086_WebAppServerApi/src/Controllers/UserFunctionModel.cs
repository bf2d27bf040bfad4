/*
 * Plain data holder with three settable members: a library name, a function name and string
 * parameters.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using ServiceCommonTypes;

namespace WebAppServerApi.Controllers
{
    public class UserFunctionModel
    {
        public string libName { get; set; }
        public string functionName { get; set; }
        /// <summary>
        /// Stays null until assigned, so callers should check it before reading its length or
        /// items.
        /// </summary>
        public string[] parameters { get; set; }
    }
}
