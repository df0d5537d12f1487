//------------------------------------------------------------------------------
// Classes do servico_consultar_nfse_envio.xsd do WebISS (ABRASF 1.0), na forma que o
// xsd.exe gera com /fields, reduzidas aos membros que o plugin usa.
//------------------------------------------------------------------------------

namespace nfse_webiss_cnfe.xsd
{
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/servico_consultar_nfse_envio.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/servico_consultar_nfse_envio.xsd", IsNullable=false)]
    public partial class ConsultarNfseEnvio {
        /// <remarks/>
        public tcIdentificacaoPrestador Prestador;
        /// <remarks/>
        public string NumeroNfse;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
    public partial class tcIdentificacaoPrestador {
        /// <remarks/>
        public string Cnpj;
        /// <remarks/>
        public string InscricaoMunicipal;
    }
}
