/*
 * Exposes XML and JSON file access as POST routes. Each route forwards the body's Path, and where
 * needed its Node or sValue, to the static SVIntegration method of the same name and returns that
 * method's result. The dictionary writers first rebuild a dictionary from the parallel Keys and
 * Values arrays before making the call.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using ZentaDex.Libs;
using System.Collections.Generic;
using WebAppServerApi.Models;

namespace WebAppServerApi.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class SVIntegrationController : ControllerBase
    {
        [HttpPost("XmlReadString")]
        public string XmlReadString([FromBody] SVIntegrationModel model)
        {
            return SVIntegration.XmlReadString(model.Path);
        }

        [HttpPost("XmlReadDictionary")]
        public Dictionary<string, string> XmlReadDictionary([FromBody] SVIntegrationModel model)
        {
            return SVIntegration.XmlReadDictionary(model.Path);
        }

        [HttpPost("XmlReadNodes")]
        public List<string> XmlReadNodes([FromBody] SVIntegrationModel model)
        {
            return SVIntegration.XmlReadNodes(model.Path, model.Node);
        }

        [HttpPost("XmlWriteString")]
        public bool XmlWriteString([FromBody] SVIntegrationModel model)
        {
            return SVIntegration.XmlWriteString(model.Path, model.sValue);
        }

        [HttpPost("XmlWriteDictionary")]
        public bool XmlWriteDictionary([FromBody] SVIntegrationModel model)
        {
            var dictionary = new Dictionary<string, string>();
            // Keys[i] is paired with Values[i], and the loop is bounded by Keys. Values therefore
            // needs at least as many entries, or an IndexOutOfRangeException is thrown. A repeated
            // key makes Dictionary.Add throw ArgumentException before anything is written.
            for (int i = 0; i < model.Keys.Length; i++)
            {
                dictionary.Add(model.Keys[i], model.Values[i]);
            }
            return SVIntegration.XmlWriteDictionary(model.Path, dictionary);
        }

        [HttpPost("JsonReadString")]
        public string JsonReadString([FromBody] SVIntegrationModel model)
        {
            return SVIntegration.JsonReadString(model.Path);
        }

        [HttpPost("JsonReadDictionary")]
        public Dictionary<string, string> JsonReadDictionary([FromBody] SVIntegrationModel model)
        {
            return SVIntegration.JsonReadDictionary(model.Path);
        }

        [HttpPost("JsonReadNodes")]
        public List<string> JsonReadNodes([FromBody] SVIntegrationModel model)
        {
            return SVIntegration.JsonReadNodes(model.Path, model.Node);
        }

        [HttpPost("JsonWriteString")]
        public bool JsonWriteString([FromBody] SVIntegrationModel model)
        {
            return SVIntegration.JsonWriteString(model.Path, model.sValue);
        }

        [HttpPost("JsonWriteDictionary")]
        public bool JsonWriteDictionary([FromBody] SVIntegrationModel model)
        {
            var dictionary = new Dictionary<string, string>();
            // Built the same way as in XmlWriteDictionary, so a key listed twice or a shorter
            // Values array throws before SVIntegration is called.
            for (int i = 0; i < model.Keys.Length; i++)
            {
                dictionary.Add(model.Keys[i], model.Values[i]);
            }
            return SVIntegration.JsonWriteDictionary(model.Path, dictionary);
        }
    }
}
