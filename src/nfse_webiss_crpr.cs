//------------------------------------------------------------------------------
// Classes do servico_consultar_nfse_rps_resposta.xsd do WebISS (ABRASF 1.0), na forma que o
// xsd.exe gera com /fields, reduzidas aos membros que o plugin lê.
//------------------------------------------------------------------------------

namespace nfse_webiss_crpr.xsd
{
    /// <remarks/>
    public partial class ConsultarNfseRpsResposta {
        /// <remarks/>
        public object Item;
    }

    /// <remarks/>
    public partial class ConsultarNfseRpsRespostaListaMensagemRetorno {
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
    public partial class tcCompNfse {
        /// <remarks/>
        public tcNfse Nfse;
    }

    /// <remarks/>
    public partial class tcNfse {
        /// <remarks/>
        public tcInfNfse InfNfse;
    }

    /// <remarks/>
    public partial class tcInfNfse {
        /// <remarks/>
        public string Numero;
        /// <remarks/>
        public string CodigoVerificacao;
        /// <remarks/>
        public System.DateTime DataEmissao;
        /// <remarks/>
        public tcIdentificacaoRps IdentificacaoRps;
        /// <remarks/>
        public System.DateTime DataEmissaoRps;
        /// <remarks/>
        public sbyte NaturezaOperacao;
        /// <remarks/>
        public sbyte OptanteSimplesNacional;
        /// <remarks/>
        public sbyte IncentivadorCultural;
        /// <remarks/>
        public string Competencia;
        /// <remarks/>
        public tcDadosServico Servico;
        /// <remarks/>
        public tcDadosPrestador PrestadorServico;
        /// <remarks/>
        public tcDadosTomador TomadorServico;
        /// <remarks/>
        public tcIdentificacaoIntermediarioServico IntermediarioServico;
        /// <remarks/>
        public tcIdentificacaoOrgaoGerador OrgaoGerador;
        /// <remarks/>
        public string id;
    }

    /// <remarks/>
    public partial class tcIdentificacaoRps {
        /// <remarks/>
        public string Numero;
        /// <remarks/>
        public string Serie;
        /// <remarks/>
        public sbyte Tipo;
    }

    /// <remarks/>
    public partial class tcDadosServico {
        /// <remarks/>
        public tcValores Valores;
        /// <remarks/>
        public string ItemListaServico;
        /// <remarks/>
        public int CodigoCnae;
        /// <remarks/>
        public bool CodigoCnaeSpecified;
        /// <remarks/>
        public string CodigoTributacaoMunicipio;
        /// <remarks/>
        public string Discriminacao;
        /// <remarks/>
        public int MunicipioPrestacaoServico;
    }

    /// <remarks/>
    public partial class tcValores {
        /// <remarks/>
        public decimal ValorServicos;
        /// <remarks/>
        public decimal ValorPis;
        /// <remarks/>
        public bool ValorPisSpecified;
        /// <remarks/>
        public decimal ValorCofins;
        /// <remarks/>
        public bool ValorCofinsSpecified;
        /// <remarks/>
        public decimal ValorInss;
        /// <remarks/>
        public bool ValorInssSpecified;
        /// <remarks/>
        public decimal ValorIr;
        /// <remarks/>
        public bool ValorIrSpecified;
        /// <remarks/>
        public decimal ValorCsll;
        /// <remarks/>
        public bool ValorCsllSpecified;
        /// <remarks/>
        public sbyte IssRetido;
    }

    /// <remarks/>
    public partial class tcDadosPrestador {
        /// <remarks/>
        public tcIdentificacaoPrestador IdentificacaoPrestador;
        /// <remarks/>
        public tcEndereco Endereco;
    }

    /// <remarks/>
    public partial class tcIdentificacaoPrestador {
        /// <remarks/>
        public tcCpfCnpj CpfCnpj;
        /// <remarks/>
        public string InscricaoMunicipal;
    }

    /// <remarks/>
    public partial class tcDadosTomador {
        /// <remarks/>
        public tcIdentificacaoTomador IdentificacaoTomador;
        /// <remarks/>
        public string RazaoSocial;
        /// <remarks/>
        public tcEndereco Endereco;
        /// <remarks/>
        public tcContato Contato;
    }

    /// <remarks/>
    public partial class tcIdentificacaoTomador {
        /// <remarks/>
        public tcCpfCnpj CpfCnpj;
        /// <remarks/>
        public string InscricaoMunicipal;
    }

    /// <remarks/>
    public partial class tcIdentificacaoIntermediarioServico {
        /// <remarks/>
        public string RazaoSocial;
        /// <remarks/>
        public tcCpfCnpj CpfCnpj;
        /// <remarks/>
        public string InscricaoMunicipal;
    }

    /// <remarks/>
    public partial class tcCpfCnpj {
        /// <remarks/>
        public string Item;
        /// <remarks/>
        public ItemChoiceType ItemElementName;
    }

    /// <remarks/>
    public enum ItemChoiceType {
        /// <remarks/>
        Cnpj,
        /// <remarks/>
        Cpf,
    }

    /// <remarks/>
    public partial class tcEndereco {
        /// <remarks/>
        public string Endereco;
        /// <remarks/>
        public string Numero;
        /// <remarks/>
        public string Complemento;
        /// <remarks/>
        public string Bairro;
        /// <remarks/>
        public int Cidade;
        /// <remarks/>
        public bool CidadeSpecified;
        /// <remarks/>
        public string Estado;
        /// <remarks/>
        public int Cep;
    }

    /// <remarks/>
    public partial class tcContato {
        /// <remarks/>
        public string Telefone;
        /// <remarks/>
        public string Email;
    }

    /// <remarks/>
    public partial class tcIdentificacaoOrgaoGerador {
        /// <remarks/>
        public int CodigoMunicipio;
        /// <remarks/>
        public string Uf;
    }
}
