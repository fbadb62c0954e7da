/*
 * Declares a WCF contract with one operation, IsLocalAdministrator, and a client that sends it
 * over the channel that ClientBase builds from an endpoint configuration or from a binding and
 * address. The sign-in page calls it to check local administrator rights and treats an empty
 * result as success.
 */
namespace Weltador.TouchApps.OnPremise.ServerRole.Authenticate {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(ConfigurationName="Authenticate.IAuthenticateService")]
    public interface IAuthenticateService {
        
        /// <summary>
        /// The three strings are sent as given. The sign-in page passes the host part of the typed
        /// name as domain and the part after the backslash as user.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthenticateService/IsLocalAdministrator", ReplyAction="http://tempuri.org/IAuthenticateService/IsLocalAdministratorResponse")]
        string IsLocalAdministrator(string domain, string user, string password);
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class AuthenticateServiceClient : global::System.ServiceModel.ClientBase<Weltador.TouchApps.OnPremise.ServerRole.Authenticate.IAuthenticateService>, Weltador.TouchApps.OnPremise.ServerRole.Authenticate.IAuthenticateService {
        
        /// <summary>
        /// Implement this partial method to configure the service endpoint.
        /// </summary>
        /// <param name="serviceEndpoint">The endpoint to configure</param>
        /// <param name="clientCredentials">The client credentials</param>
        static partial void ConfigureEndpoint(global::System.ServiceModel.Description.ServiceEndpoint serviceEndpoint, global::System.ServiceModel.Description.ClientCredentials clientCredentials);
        
        /// <summary>
        /// Reads the endpoint for this contract from the application's configuration; this is the
        /// constructor the sign-in page uses.
        /// </summary>
        public AuthenticateServiceClient() {
        }
        
        public AuthenticateServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <summary>
        /// Takes the binding from the named configuration but sends to the given address instead of
        /// the configured one.
        /// </summary>
        public AuthenticateServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AuthenticateServiceClient(string endpointConfigurationName, global::System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Builds the channel entirely from code, without configuration.
        /// </summary>
        public AuthenticateServiceClient(global::System.ServiceModel.Channels.Binding binding, global::System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Forwards the call through the channel; communication failures reach the caller as
        /// exceptions.
        /// </summary>
        public string IsLocalAdministrator(string domain, string user, string password) {
            return base.Channel.IsLocalAdministrator(domain, user, password);
        }
    }
}
