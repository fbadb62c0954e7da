namespace Weltador.Cloud.Uplink
{
    ///<summary>Defines the values possibles for the enum <see cref="RequestType"/></summary>
    public enum RequestType
    {
        ///<summary>Value for HTTP method get</summary>
        Get,
        ///<summary>Value for HTTP method post</summary>
        Post
    }

    /// <summary>
    /// The interface <see cref="IUplinkMinimal"/> describes the common methods for all the Uplink implementation 
    /// </summary>
    public interface IUplinkMinimal
    {
        ///<summary>Gets the uplink url </summary>
        string UplinkURL { get; }
        ///<summary>Gets the external uplink url </summary>
        string ExternalUplinkURL { get; }
        ///<summary>Returns the number of max concurent call to the uplink</summary>
        int MaxConcurrentCalls { get; }
        /// <summary>
        /// Credentials used when registering for push. The names mark them as encoded values.
        /// </summary>
        string EncodedWeltadorUserForPushRegister { get; }
        string EncodedWeltadorPasswordForPushRegister { get; }
    }
}
