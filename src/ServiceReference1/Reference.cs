/*
 * Defines the WCF contract and client for a registration service. Both operations take the same
 * ReqInputParam and return a data contract that wraps one string field named response. BKRegClient
 * hands each call to the channel that ClientBase builds from the binding and address the caller
 * supplies, so nothing in this file sets an endpoint.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace ServiceReference1
{
    [DataContract]
    public class ReqInputParam
    {
        [DataMember] public string Email { get; set; }
        [DataMember] public string LicKey { get; set; }
        [DataMember] public string ProdName { get; set; }
        [DataMember] public string HDSr { get; set; }
        [DataMember] public string MCSr { get; set; }
        [DataMember] public string Flag { get; set; }
        [DataMember] public int IntFlag { get; set; }
    }

    [DataContract]
    public class RegistrationResponse
    {
        /// <summary>
        /// DataMember without a Name uses the property name as the element name, so the lowercase
        /// spelling is what appears in the message.
        /// </summary>
        [DataMember] public string response { get; set; }
    }

    [DataContract]
    public class CheckLicenseResponse
    {
        [DataMember] public string response { get; set; }
    }

    [ServiceContract]
    public interface IBKReg
    {
        [OperationContract]
        Task<RegistrationResponse> RegistrationAsync(ReqInputParam request);

        [OperationContract]
        Task<CheckLicenseResponse> CheckLicenseAsync(ReqInputParam request);
    }

    public class BKRegClient : ClientBase<IBKReg>, IBKReg
    {
        public BKRegClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public Task<RegistrationResponse> RegistrationAsync(ReqInputParam request)
        {
            return Channel.RegistrationAsync(request);
        }

        public Task<CheckLicenseResponse> CheckLicenseAsync(ReqInputParam request)
        {
            return Channel.CheckLicenseAsync(request);
        }
    }
}
