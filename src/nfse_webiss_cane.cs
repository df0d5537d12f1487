//------------------------------------------------------------------------------
// Classes do servico_cancelar_nfse_envio.xsd do WebISS (ABRASF 1.0), na forma que o
// xsd.exe gera com /fields, reduzidas aos membros que o plugin usa.
//------------------------------------------------------------------------------

namespace nfse_webiss_cane.xsd
{
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/servico_cancelar_nfse_envio.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/servico_cancelar_nfse_envio.xsd", IsNullable=false)]
    public partial class CancelarNfseEnvio {
        /// <remarks/>
        public tcPedidoCancelamento Pedido;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
    public partial class tcPedidoCancelamento {
        /// <remarks/>
        public tcInfPedidoCancelamento InfPedidoCancelamento;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
    public partial class tcInfPedidoCancelamento {
        /// <remarks/>
        public tcIdentificacaoNfse IdentificacaoNfse;
        /// <remarks/>
        public string CodigoCancelamento;
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
    public partial class tcIdentificacaoNfse {
        /// <remarks/>
        public string Numero;
        /// <remarks/>
        public string Cnpj;
        /// <remarks/>
        public string InscricaoMunicipal;
        /// <remarks/>
        public int CodigoMunicipio;
    }
}
