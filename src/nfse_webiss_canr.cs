//------------------------------------------------------------------------------
// Classes do servico_cancelar_nfse_resposta.xsd do WebISS (ABRASF 1.0), na forma que o
// xsd.exe gera com /fields, reduzidas aos membros que o plugin lê.
//------------------------------------------------------------------------------

namespace nfse_webiss_canr.xsd
{
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.abrasf.org.br/nfse")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.abrasf.org.br/nfse", IsNullable=false)]
    public partial class CancelarNfseResposta {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Cancelamento", typeof(tcCancelamentoNfse))]
        [System.Xml.Serialization.XmlElementAttribute("ListaMensagemRetorno", typeof(CancelarNfseRespostaListaMensagemRetorno))]
        public object Item;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.abrasf.org.br/nfse")]
    public partial class CancelarNfseRespostaListaMensagemRetorno {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MensagemRetorno")]
        public tcMensagemRetorno[] MensagemRetorno;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
    public partial class tcMensagemRetorno {
        /// <remarks/>
        public string Codigo;
        /// <remarks/>
        public string Mensagem;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
    public partial class tcCancelamentoNfse {
        /// <remarks/>
        public tcConfirmacaoCancelamento Confirmacao;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
    public partial class tcConfirmacaoCancelamento {
        /// <remarks/>
        public tcPedidoCancelamento Pedido;
        /// <remarks/>
        public tcInfConfirmacaoCancelamento InfConfirmacaoCancelamento;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
    public partial class tcInfConfirmacaoCancelamento {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DataHora", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Sucesso", typeof(bool))]
        public object[] Items;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
    public partial class tcPedidoCancelamento {
        /// <remarks/>
        public tcInfPedidoCancelamento InfPedidoCancelamento;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
    public partial class tcInfPedidoCancelamento {
        /// <remarks/>
        public tcIdentificacaoNfse IdentificacaoNfse;
        /// <remarks/>
        public string CodigoCancelamento;
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute("Id")]
        public string id;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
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
