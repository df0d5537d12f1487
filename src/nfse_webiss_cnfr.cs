//------------------------------------------------------------------------------
// Classes do servico_consultar_nfse_resposta.xsd do WebISS (ABRASF 1.0), na forma que o
// xsd.exe gera com /fields, reduzidas aos membros que o plugin lê.
//------------------------------------------------------------------------------

namespace nfse_webiss_cnfr.xsd
{
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.abrasf.org.br/nfse")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.abrasf.org.br/nfse", IsNullable=false)]
    public partial class ConsultarNfseResposta {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ListaMensagemRetorno", typeof(ConsultarNfseRespostaListaMensagemRetorno))]
        [System.Xml.Serialization.XmlElementAttribute("ListaNfse", typeof(ConsultarNfseRespostaListaNfse))]
        public object Item;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.abrasf.org.br/nfse")]
    public partial class ConsultarNfseRespostaListaNfse {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CompNfse")]
        public tcCompNfse[] CompNfse;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.abrasf.org.br/nfse")]
    public partial class ConsultarNfseRespostaListaMensagemRetorno {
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
    public partial class tcCompNfse {
        /// <remarks/>
        public tcNfse Nfse;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
    public partial class tcNfse {
        /// <remarks/>
        public tcInfNfse InfNfse;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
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
        [System.Xml.Serialization.XmlAttributeAttribute("Id")]
        public string id;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
    public partial class tcIdentificacaoRps {
        /// <remarks/>
        public string Numero;
        /// <remarks/>
        public string Serie;
        /// <remarks/>
        public sbyte Tipo;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
    public partial class tcDadosServico {
        /// <remarks/>
        public tcValores Valores;
        /// <remarks/>
        public string ItemListaServico;
        /// <remarks/>
        public int CodigoCnae;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CodigoCnaeSpecified;
        /// <remarks/>
        public string CodigoTributacaoMunicipio;
        /// <remarks/>
        public string Discriminacao;
        /// <remarks/>
        public int MunicipioPrestacaoServico;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
    public partial class tcValores {
        /// <remarks/>
        public decimal ValorServicos;
        /// <remarks/>
        public decimal ValorPis;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValorPisSpecified;
        /// <remarks/>
        public decimal ValorCofins;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValorCofinsSpecified;
        /// <remarks/>
        public decimal ValorInss;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValorInssSpecified;
        /// <remarks/>
        public decimal ValorIr;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValorIrSpecified;
        /// <remarks/>
        public decimal ValorCsll;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValorCsllSpecified;
        /// <remarks/>
        public sbyte IssRetido;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
    public partial class tcDadosPrestador {
        /// <remarks/>
        public tcIdentificacaoPrestador IdentificacaoPrestador;
        /// <remarks/>
        public tcEndereco Endereco;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
    public partial class tcIdentificacaoPrestador {
        /// <remarks/>
        public tcCpfCnpj CpfCnpj;
        /// <remarks/>
        public string InscricaoMunicipal;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
    public partial class tcIdentificacaoTomador {
        /// <remarks/>
        public tcCpfCnpj CpfCnpj;
        /// <remarks/>
        public string InscricaoMunicipal;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
    public partial class tcIdentificacaoIntermediarioServico {
        /// <remarks/>
        public string RazaoSocial;
        /// <remarks/>
        public tcCpfCnpj CpfCnpj;
        /// <remarks/>
        public string InscricaoMunicipal;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
    public partial class tcCpfCnpj {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Cnpj", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Cpf", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public string Item;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType ItemElementName;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse", IncludeInSchema=false)]
    public enum ItemChoiceType {
        /// <remarks/>
        Cnpj,
        /// <remarks/>
        Cpf,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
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
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CidadeSpecified;
        /// <remarks/>
        public string Estado;
        /// <remarks/>
        public int Cep;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
    public partial class tcContato {
        /// <remarks/>
        public string Telefone;
        /// <remarks/>
        public string Email;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse")]
    public partial class tcIdentificacaoOrgaoGerador {
        /// <remarks/>
        public int CodigoMunicipio;
        /// <remarks/>
        public string Uf;
    }
}
