/*
 * Base for webservice consumers; it gives each subclass the IWebserviceManager passed to its
 * constructor.
 */
using Evolution.Webservice.Interfaces;

namespace Evolution.Webservice.Consumers
{
    public abstract class WebConsumerBase
    {
        protected IWebserviceManager _manager;

        protected WebConsumerBase(IWebserviceManager manager)
        {
            _manager = manager;
        }
    }
}
