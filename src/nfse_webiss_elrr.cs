//------------------------------------------------------------------------------
// Classes do servico_enviar_lote_rps_resposta.xsd do WebISS (ABRASF 1.0), na forma que o
// xsd.exe gera com /fields, reduzidas aos membros que o plugin lê.
//------------------------------------------------------------------------------

namespace nfse_webiss_elrr.xsd
{
    /// <remarks/>
    public partial class EnviarLoteRpsResposta {
        /// <remarks/>
        public object[] Items;
        /// <remarks/>
        public ItemsChoiceType[] ItemsElementName;
    }

    /// <remarks/>
    public enum ItemsChoiceType {
        /// <remarks/>
        DataRecebimento,
        /// <remarks/>
        ListaMensagemRetorno,
        /// <remarks/>
        NumeroLote,
        /// <remarks/>
        Protocolo,
    }

    /// <remarks/>
    public partial class EnviarLoteRpsRespostaListaMensagemRetorno {
        /// <remarks/>
        public tcMensagemRetorno[] MensagemRetorno;
    }

    /// <remarks/>
    public partial class tcMensagemRetorno {
        /// <remarks/>
        public string Codigo;
        /// <remarks/>
        public string Mensagem;
        /// <remarks/>
        public string Correcao;
    }
}
