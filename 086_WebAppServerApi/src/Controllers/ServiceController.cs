/*
 * Accepts a POST to Service/executeService and passes the body's service name to the events
 * engine.
 */
using Microsoft.AspNetCore.Mvc;
using WebAppServerApi.Models;

namespace WebAppServerApi.Controllers
{
    [ApiController]
    [Route("[controller]")]
    public class ServiceController : ControllerBase
    {
        public ServiceController()
        {

        }

        [HttpPost("executeService")]
        public void ExecuteService([FromBody] ServiceModel model)
        {
            // The action returns void, so callers get an empty 200 reply after the event is
            // raised.
            EventsEngine.AbstractEventEngine.RaiseExecuteService(model.serviceName);
        }


    }
}
