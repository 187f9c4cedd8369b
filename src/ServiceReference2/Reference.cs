/*
 * Defines the WCF contract and client for one operation, GetTenAsync, which sends two e-mail
 * strings and gets back one response string. MSadClient forwards the call to the ClientBase
 * channel built from the caller's binding and endpoint address.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace ServiceReference2
{
    [DataContract]
    public class ADInputParam
    {
        [DataMember] public string Email1 { get; set; }
        [DataMember] public string Email2 { get; set; }
    }

    [DataContract]
    public class GetTenResponse
    {
        [DataMember] public string response { get; set; }
    }

    [ServiceContract]
    public interface IMSad
    {
        [OperationContract]
        Task<GetTenResponse> GetTenAsync(ADInputParam request);
    }

    public class MSadClient : ClientBase<IMSad>, IMSad
    {
        public MSadClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public Task<GetTenResponse> GetTenAsync(ADInputParam request)
        {
            return Channel.GetTenAsync(request);
        }
    }
}
