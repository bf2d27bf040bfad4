/*
 * Exposes HTML export of graphics and templates as HTTP POST routes. Each action reads an
 * HtmlModel from the JSON body and passes its fields to the matching static SVGraphics method. The
 * single-item actions use PathGraphic and Tag, while the bulk actions use only Tag. No action
 * returns a response body.
 */
using Microsoft.AspNetCore.Mvc;
using ZentaDex.Libs;
using WebAppServerApi.Helpers;
using WebAppServerApi.Models;

namespace WebAppServerApi.Controllers
{
    [ApiController]
    [Route("[controller]")]
    public class SVGraphicsController : ControllerBase
    {
        [HttpPost("SaveGraphicAsHTML")]
        public void SaveGraphicAsHTML([FromBody] HtmlModel model)
        {
            SVGraphics.SaveGraphicAsHTML(model.PathGraphic, model.Tag);
        }

        [HttpPost("SaveAllGraphicsAsHTML")]
        public void SaveAllGraphicsAsHTML([FromBody] HtmlModel model)
        {
            SVGraphics.SaveAllGraphicsAsHTML(model.Tag);
        }

        [HttpPost("SaveTemplateAsHTML")]
        public void SaveTemplateAsHTML([FromBody] HtmlModel model)
        {
            SVGraphics.SaveTemplateAsHTML(model.PathGraphic, model.Tag);
        }

        [HttpPost("SaveAllTemplatesAsHTML")]
        public void SaveAllTemplatesAsHTML([FromBody] HtmlModel model)
        {
            SVGraphics.SaveAllTemplatesAsHTML(model.Tag);
        }
    }
}
