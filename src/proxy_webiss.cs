//------------------------------------------------------------------------------
// Proxy do serviço NfseServices do WebISS, na forma que o wsdl.exe gera (SOAP 1.1,
// document/literal wrapped), reduzido às operações que o plugin chama.
//------------------------------------------------------------------------------

namespace proxy_webiss
{
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="BasicHttpBinding_INfseServices", Namespace="http://tempuri.org/")]
    public partial class NfseServices : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/INfseServices/RecepcionarLoteRps", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string RecepcionarLoteRps([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string cabec, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string msg) {
            object[] results = this.Invoke("RecepcionarLoteRps", new object[] {
                        cabec,
                        msg});
            // Invoke returns the return value first and any out parameters after it. This
            // operation has no out parameters, so results[0] is the whole answer: an XML string
            // the caller parses itself, or null when the service replies with a nil element. A
            // SOAP fault never reaches this cast, because Invoke throws SoapException for it.
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/INfseServices/ConsultarSituacaoLoteRps", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string ConsultarSituacaoLoteRps([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string cabec, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string msg) {
            // This call takes the same path as RecepcionarLoteRps, with its own SOAPAction. cabec
            // and msg are plain strings, so any XML they hold is escaped as text inside their
            // elements, not nested as markup.
            object[] results = this.Invoke("ConsultarSituacaoLoteRps", new object[] {
                        cabec,
                        msg});
            // The situation answer comes back as a single XML string, or null for a nil reply.
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/INfseServices/ConsultarLoteRps", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string ConsultarLoteRps([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string cabec, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string msg) {
            // This call sends the same two-string request as the other operations. Only the
            // operation name and SOAPAction differ, and both must match this method.
            object[] results = this.Invoke("ConsultarLoteRps", new object[] {
                        cabec,
                        msg});
            // The lot contents come back as one XML string. Nothing here checks it against a
            // schema.
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/INfseServices/ConsultarNfsePorRps", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string ConsultarNfsePorRps([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string cabec, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string msg) {
            // The cabec and msg pair is sent as with the other operations. A transport failure
            // surfaces from Invoke as an exception rather than as a null result.
            object[] results = this.Invoke("ConsultarNfsePorRps", new object[] {
                        cabec,
                        msg});
            // This returns the NFS-e lookup result as raw XML, or null when the service replies
            // with a nil element.
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/INfseServices/ConsultarNfse", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string ConsultarNfse([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string cabec, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string msg) {
            object[] results = this.Invoke("ConsultarNfse", new object[] {
                        cabec,
                        msg});
            // The service's XML reply comes back unchanged, as a string.
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/INfseServices/CancelarNfse", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string CancelarNfse([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string cabec, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string msg) {
            // The cancellation request uses the same wrapped document/literal call. Any signature
            // the service needs has to be inside msg already, because this method only forwards
            // the text.
            object[] results = this.Invoke("CancelarNfse", new object[] {
                        cabec,
                        msg});
            // This returns the cancellation reply as XML text, or null when the service replies
            // with a nil element.
            return ((string)(results[0]));
        }
    }
}
