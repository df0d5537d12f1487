//------------------------------------------------------------------------------
// Classes do servico_cancelar_nfse_resposta.xsd do WebISS (ABRASF 1.0), na forma que o
// xsd.exe gera com /fields, reduzidas aos membros que o plugin lê.
//------------------------------------------------------------------------------

namespace nfse_webiss_canr.xsd
{
    /// <remarks/>
    public partial class CancelarNfseResposta {
        /// <remarks/>
        public object Item;
    }

    /// <remarks/>
    public partial class CancelarNfseRespostaListaMensagemRetorno {
        /// <remarks/>
        public tcMensagemRetorno[] MensagemRetorno;
    }

    /// <remarks/>
    public partial class tcMensagemRetorno {
        /// <remarks/>
        public string Codigo;
        /// <remarks/>
        public string Mensagem;
    }

    /// <remarks/>
    public partial class tcCancelamentoNfse {
        /// <remarks/>
        public tcConfirmacaoCancelamento Confirmacao;
    }

    /// <remarks/>
    public partial class tcConfirmacaoCancelamento {
        /// <remarks/>
        public tcPedidoCancelamento Pedido;
        /// <remarks/>
        public tcInfConfirmacaoCancelamento InfConfirmacaoCancelamento;
    }

    /// <remarks/>
    public partial class tcInfConfirmacaoCancelamento {
        /// <remarks/>
        public object[] Items;
    }

    /// <remarks/>
    public partial class tcPedidoCancelamento {
        /// <remarks/>
        public tcInfPedidoCancelamento InfPedidoCancelamento;
    }

    /// <remarks/>
    public partial class tcInfPedidoCancelamento {
        /// <remarks/>
        public tcIdentificacaoNfse IdentificacaoNfse;
        /// <remarks/>
        public string CodigoCancelamento;
        /// <remarks/>
        public string id;
    }

    /// <remarks/>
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
