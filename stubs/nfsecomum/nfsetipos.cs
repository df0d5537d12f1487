// Substituto da biblioteca do gateway de NFS-e (nfsetipos): os tipos ABRASF 2.0x do gateway,
// somente com os membros que o plugin usa. Classes simples, que o XmlSerializer lê sem
// atributos.
using System;

namespace nfsetipos
{
    #region envelopes do gateway

    public class BeltaroEnviarLoteRpsEnvio
    {
        public EnviarLoteRpsEnvio EnviarLoteRpsEnvio;
        public ComplementoLote ComplementoLote;
    }

    public class ComplementoLote
    {
        public tcDadosPrestador DadosPrestador;
    }

    public class tcDadosPrestador
    {
        public tcEndereco Endereco;
    }

    public class BeltaroConsultarLoteRpsEnvio
    {
        public ConsultarLoteRpsEnvio ConsultarLoteRpsEnvio;
    }

    public class BeltaroConsultarNfseRpsEnvio
    {
        public ConsultarNfseRpsEnvio ConsultarNfseRpsEnvio;
    }

    public class BeltaroConsultarNfseEnvio
    {
        public ConsultarNfseFaixaEnvio ConsultarNfseFaixaEnvio;
    }

    public class BeltaroCancelarNfseEnvio
    {
        public CancelarNfseEnvio CancelarNfseEnvio;
    }

    #endregion

    #region envios

    public class EnviarLoteRpsEnvio
    {
        public tcLoteRps LoteRps;
    }

    public class ConsultarLoteRpsEnvio
    {
        public tcIdentificacaoPrestador Prestador;
        public string Protocolo;
    }

    public class ConsultarNfseRpsEnvio
    {
        public tcIdentificacaoRps IdentificacaoRps;
        public tcIdentificacaoPrestador Prestador;
    }

    public class ConsultarNfseFaixaEnvio
    {
        public tcIdentificacaoPrestador Prestador;
        public ConsultarNfseFaixaEnvioFaixa Faixa;
    }

    public class ConsultarNfseFaixaEnvioFaixa
    {
        public string NumeroNfseInicial;
    }

    public class CancelarNfseEnvio
    {
        public tcPedidoCancelamento Pedido;
    }

    #endregion

    #region respostas

    public enum ItemsChoiceType3
    {
        ListaMensagemRetorno,
        NumeroLote,
        DataRecebimento,
        Protocolo,
    }

    public class EnviarLoteRpsResposta
    {
        public object[] Items;
        public ItemsChoiceType3[] ItemsElementName;
    }

    public class ConsultarLoteRpsResposta
    {
        public sbyte Situacao;
        public object Item;
    }

    public class ConsultarLoteRpsRespostaListaNfse
    {
        public tcCompNfse[] CompNfse;
    }

    public class ConsultarNfseRpsResposta
    {
        public object Item;
    }

    public class ConsultarNfseFaixaResposta
    {
        public object Item;
    }

    public class ConsultarNfseFaixaRespostaListaNfse
    {
        public tcCompNfse[] CompNfse;
    }

    public class CancelarNfseResposta
    {
        public object Item;
    }

    public class RetCancelamento
    {
        public tcCancelamentoNfse[] NfseCancelamento;
    }

    public class ListaMensagemRetorno
    {
        public tcMensagemRetorno[] MensagemRetorno;
    }

    public class tcMensagemRetorno
    {
        public string Codigo;
        public string Mensagem;
        public string Correcao;
    }

    #endregion

    #region tipos complexos

    public enum ItemChoiceType
    {
        Cnpj,
        Cpf,
    }

    public class tcCpfCnpj
    {
        public string Item;
        public ItemChoiceType ItemElementName;
    }

    public class tcEndereco
    {
        public string Endereco;
        public string Numero;
        public string Complemento;
        public string Bairro;
        public int CodigoMunicipio;
        public bool CodigoMunicipioSpecified;
        public string Uf;
        public bool CodigoPaisSpecified;
        public string Cep;
    }

    public class tcContato
    {
        public string Telefone;
        public string Email;
    }

    public class tcIdentificacaoPrestador
    {
        public tcCpfCnpj CpfCnpj;
        public string InscricaoMunicipal;
    }

    public class tcIdentificacaoTomador
    {
        public tcCpfCnpj CpfCnpj;
        public string InscricaoMunicipal;
    }

    public class tcDadosTomador
    {
        public tcIdentificacaoTomador IdentificacaoTomador;
        public string RazaoSocial;
        public tcEndereco Endereco;
        public tcContato Contato;
    }

    public class tcIdentificacaoIntermediario
    {
        public tcCpfCnpj CpfCnpj;
        public string InscricaoMunicipal;
    }

    public class tcDadosIntermediario
    {
        public tcIdentificacaoIntermediario IdentificacaoIntermediario;
        public string RazaoSocial;
    }

    public class tcDadosConstrucaoCivil
    {
    }

    public class tcIdentificacaoRps
    {
        public string Numero;
        public string Serie;
        public sbyte Tipo;
    }

    public class tcInfRps
    {
        public string Id;
        public tcIdentificacaoRps IdentificacaoRps;
        public DateTime DataEmissao;
        public sbyte Status;
        public tcIdentificacaoRps RpsSubstituido;
    }

    public class tcValoresDeclaracaoServico
    {
        public decimal ValorServicos;
        public decimal ValorDeducoes;
        public bool ValorDeducoesSpecified;
        public decimal ValorPis;
        public bool ValorPisSpecified;
        public decimal ValorCofins;
        public bool ValorCofinsSpecified;
        public decimal ValorInss;
        public bool ValorInssSpecified;
        public decimal ValorIr;
        public bool ValorIrSpecified;
        public decimal ValorCsll;
        public bool ValorCsllSpecified;
        public decimal OutrasRetencoes;
        public bool OutrasRetencoesSpecified;
        public decimal ValorIss;
        public bool ValorIssSpecified;
        public decimal Aliquota;
        public bool AliquotaSpecified;
        public decimal DescontoIncondicionado;
        public bool DescontoIncondicionadoSpecified;
        public decimal DescontoCondicionado;
        public bool DescontoCondicionadoSpecified;
    }

    public class tcDadosServico
    {
        public tcValoresDeclaracaoServico Valores;
        public sbyte IssRetido;
        public bool ResponsavelRetencaoSpecified;
        public string ItemListaServico;
        public int CodigoCnae;
        public bool CodigoCnaeSpecified;
        public string CodigoTributacaoMunicipio;
        public string Discriminacao;
        public int CodigoMunicipio;
        public string CodigoPais;
        public sbyte ExigibilidadeISS;
        public bool MunicipioIncidenciaSpecified;
        public string NumeroProcesso;
    }

    public class tcInfDeclaracaoPrestacaoServico
    {
        public tcInfRps Rps;
        public DateTime Competencia;
        public tcDadosServico Servico;
        public tcIdentificacaoPrestador Prestador;
        public tcDadosTomador Tomador;
        public tcDadosIntermediario Intermediario;
        public tcDadosConstrucaoCivil ConstrucaoCivil;
        public sbyte RegimeEspecialTributacao;
        public bool RegimeEspecialTributacaoSpecified;
        public sbyte OptanteSimplesNacional;
        public sbyte IncentivoFiscal;
    }

    public class tcDeclaracaoPrestacaoServico
    {
        public tcInfDeclaracaoPrestacaoServico InfDeclaracaoPrestacaoServico;
    }

    public class tcLoteRps
    {
        public string Id;
        public string NumeroLote;
        public tcCpfCnpj CpfCnpj;
        public string InscricaoMunicipal;
        public int QuantidadeRps;
        public tcDeclaracaoPrestacaoServico[] ListaRps;
    }

    public class tcValoresNfse
    {
        public bool BaseCalculoSpecified;
        public bool AliquotaSpecified;
        public bool ValorIssSpecified;
        public decimal ValorLiquidoNfse;
    }

    public class tcIdentificacaoOrgaoGerador
    {
        public int CodigoMunicipio;
        public string Uf;
    }

    public class tcInfNfse
    {
        public string Id;
        public string Numero;
        public string CodigoVerificacao;
        public DateTime DataEmissao;
        public string NfseSubstituida;
        public string OutrasInformacoes;
        public tcValoresNfse ValoresNfse;
        public bool ValorCreditoSpecified;
        public tcEndereco EnderecoPrestadorServico;
        public tcIdentificacaoOrgaoGerador OrgaoGerador;
        public tcDeclaracaoPrestacaoServico DeclaracaoPrestacaoServico;
    }

    public class tcNfse
    {
        public string versao;
        public tcInfNfse InfNfse;
    }

    public class tcCompNfse
    {
        public tcNfse Nfse;
    }

    public class tcIdentificacaoNfse
    {
        public string Numero;
        public tcCpfCnpj CpfCnpj;
        public string InscricaoMunicipal;
        public int CodigoMunicipio;
    }

    public class tcInfPedidoCancelamento
    {
        public string Id;
        public tcIdentificacaoNfse IdentificacaoNfse;
        public sbyte CodigoCancelamento;
        public bool CodigoCancelamentoSpecified;
    }

    public class tcPedidoCancelamento
    {
        public tcInfPedidoCancelamento InfPedidoCancelamento;
    }

    public class tcConfirmacaoCancelamento
    {
        public tcPedidoCancelamento Pedido;
        public DateTime DataHora;
    }

    public class tcCancelamentoNfse
    {
        public string versao;
        public tcConfirmacaoCancelamento Confirmacao;
    }

    #endregion
}
