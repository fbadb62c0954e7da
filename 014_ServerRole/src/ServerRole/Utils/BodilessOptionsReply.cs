using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    /// <summary>
    /// Endpoint behaviour of Downlink.svc (Web.config "bodilessOptionsReply"): the reply to an OPTIONS request
    /// carries only its headers. Mono's WCF host cannot write an empty reply body (its response stream refuses a
    /// zero-length buffer, and the fault it then writes takes the fastcgi process down), and the OPTIONS
    /// operations of the Downlink answer with an empty stream.
    /// </summary>
    public class BodilessOptionsReply : IEndpointBehavior, IDispatchMessageInspector
    {
        #region IDispatchMessageInspector

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            object property;
            return request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out property)
                && "OPTIONS".Equals(((HttpRequestMessageProperty)property).Method, StringComparison.OrdinalIgnoreCase);
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            if (!(bool)correlationState || reply == null)
            {
                return;
            }
            object property;
            if (!reply.Properties.TryGetValue(HttpResponseMessageProperty.Name, out property))
            {
                property = new HttpResponseMessageProperty();
                reply.Properties.Add(HttpResponseMessageProperty.Name, property);
            }
            ((HttpResponseMessageProperty)property).SuppressEntityBody = true;
        }

        #endregion

        #region IEndpointBehavior

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        #endregion
    }

    /// <summary>
    /// Configuration element of <see cref="BodilessOptionsReply"/>.
    /// </summary>
    public class BodilessOptionsReplyElement : BehaviorExtensionElement
    {
        public override Type BehaviorType
        {
            get { return typeof(BodilessOptionsReply); }
        }

        protected override object CreateBehavior()
        {
            return new BodilessOptionsReply();
        }
    }
}
