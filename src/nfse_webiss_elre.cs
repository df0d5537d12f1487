//------------------------------------------------------------------------------
// Classes do servico_enviar_lote_rps_envio.xsd do WebISS (ABRASF 1.0), na forma que o
// xsd.exe gera com /fields, reduzidas aos membros que o plugin usa.
//------------------------------------------------------------------------------

namespace nfse_webiss_elre.xsd
{
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/servico_enviar_lote_rps_envio.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/servico_enviar_lote_rps_envio.xsd", IsNullable=false)]
    public partial class EnviarLoteRpsEnvio {
        /// <remarks/>
        public tcLoteRps LoteRps;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
    public partial class tcLoteRps {
        /// <remarks/>
        public string NumeroLote;
        /// <remarks/>
        public string Cnpj;
        /// <remarks/>
        public string InscricaoMunicipal;
        /// <remarks/>
        public int QuantidadeRps;
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Rps", IsNullable=false)]
        public tcRps[] ListaRps;
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
    public partial class tcRps {
        /// <remarks/>
        public tcInfRps InfRps;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
    public partial class tcInfRps {
        /// <remarks/>
        public tcIdentificacaoRps IdentificacaoRps;
        /// <remarks/>
        public System.DateTime DataEmissao;
        /// <remarks/>
        public sbyte NaturezaOperacao;
        /// <remarks/>
        public sbyte RegimeEspecialTributacao;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RegimeEspecialTributacaoSpecified;
        /// <remarks/>
        public sbyte OptanteSimplesNacional;
        /// <remarks/>
        public sbyte IncentivadorCultural;
        /// <remarks/>
        public sbyte Status;
        /// <remarks/>
        public tcIdentificacaoRps RpsSubstituido;
        /// <remarks/>
        public tcDadosServico Servico;
        /// <remarks/>
        public tcIdentificacaoPrestador Prestador;
        /// <remarks/>
        public tcDadosTomador Tomador;
        /// <remarks/>
        public tcIdentificacaoIntermediarioServico IntermediarioServico;
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
    public partial class tcIdentificacaoRps {
        /// <remarks/>
        public string Numero;
        /// <remarks/>
        public string Serie;
        /// <remarks/>
        public sbyte Tipo;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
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
        public int CodigoMunicipio;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
    public partial class tcValores {
        /// <remarks/>
        public decimal ValorServicos;
        /// <remarks/>
        public decimal ValorDeducoes;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValorDeducoesSpecified;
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
        /// <remarks/>
        public decimal ValorIss;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValorIssSpecified;
        /// <remarks/>
        public decimal ValorIssRetido;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValorIssRetidoSpecified;
        /// <remarks/>
        public decimal OutrasRetencoes;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OutrasRetencoesSpecified;
        /// <remarks/>
        public decimal BaseCalculo;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BaseCalculoSpecified;
        /// <remarks/>
        public decimal Aliquota;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AliquotaSpecified;
        /// <remarks/>
        public decimal ValorLiquidoNfse;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValorLiquidoNfseSpecified;
        /// <remarks/>
        public decimal DescontoIncondicionado;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DescontoIncondicionadoSpecified;
        /// <remarks/>
        public decimal DescontoCondicionado;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DescontoCondicionadoSpecified;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
    public partial class tcIdentificacaoPrestador {
        /// <remarks/>
        public string Cnpj;
        /// <remarks/>
        public string InscricaoMunicipal;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
    public partial class tcIdentificacaoTomador {
        /// <remarks/>
        public tcCpfCnpj CpfCnpj;
        /// <remarks/>
        public string InscricaoMunicipal;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd", IncludeInSchema=false)]
    public enum ItemChoiceType {
        /// <remarks/>
        Cnpj,
        /// <remarks/>
        Cpf,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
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
        public int CodigoMunicipio;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CodigoMunicipioSpecified;
        /// <remarks/>
        public string Uf;
        /// <remarks/>
        public int Cep;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CepSpecified;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
    public partial class tcContato {
        /// <remarks/>
        public string Telefone;
        /// <remarks/>
        public string Email;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
    public partial class tcIdentificacaoIntermediarioServico {
    }
}
