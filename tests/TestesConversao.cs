/*
 * Tests the plugin_webiss conversions between the gateway types in nfsetipos and the WebISS schema
 * types without any call to the provider. Each test builds an input, calls one Converte method and
 * checks fields of the result. Inputs come either as objects, as raw provider XML strings, or as
 * XML deserialized through Le. Cancelamento builds the cancellation request shared by several
 * tests, and the CNPJ constants come from TestesNumeroNfse.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using nfsetipos;
using plugins;
using Xunit;
using canr = nfse_webiss_canr.xsd;
using clrr = nfse_webiss_clrr.xsd;
using cnfr = nfse_webiss_cnfr.xsd;

namespace tests
{
    /// <summary>
    /// Conversões entre os tipos do gateway e os do provedor que não chamam o provedor
    /// </summary>
    public class TestesConversao
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so the working directory is reset to the
        /// output folder before each one, and relative paths used during a test resolve from there
        /// rather than from wherever the runner started.
        /// </summary>
        public TestesConversao()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// Builds a request with fixed values: Id pedido1, CodigoCancelamento 1 and inscrição
        /// 12345. Only the number, the CNPJ (stored as the untyped CpfCnpj.Item) and the
        /// municipality code vary, so tests can compare those against the converted result.
        /// </summary>
        public static BeltaroCancelarNfseEnvio Cancelamento(string numero, string cnpj, int codigoMunicipio)
        {
            BeltaroCancelarNfseEnvio envio = new BeltaroCancelarNfseEnvio();
            envio.CancelarNfseEnvio = new CancelarNfseEnvio();
            envio.CancelarNfseEnvio.Pedido = new tcPedidoCancelamento();
            envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento = new tcInfPedidoCancelamento();
            envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.Id = "pedido1";
            envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.CodigoCancelamento = 1;
            tcIdentificacaoNfse nfse = new tcIdentificacaoNfse();
            nfse.Numero = numero;
            nfse.CpfCnpj = new tcCpfCnpj();
            nfse.CpfCnpj.Item = cnpj;
            nfse.InscricaoMunicipal = "12345";
            nfse.CodigoMunicipio = codigoMunicipio;
            envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse = nfse;
            return envio;
        }

        /// <summary>
        /// The input number 2019000012345 is expected back unchanged for CNPJ_N, but for CNPJ_S as
        /// 2019010012345, where only the sixth digit turns from 0 to 1. Only NumeroNfseInicial of
        /// the range is set, and the test expects it in the single NumeroNfse of the WebISS
        /// request.
        /// </summary>
        [Theory]
        [InlineData(TestesNumeroNfse.CNPJ_S, "2019010012345")]
        [InlineData(TestesNumeroNfse.CNPJ_N, "2019000012345")]
        public void ConsultarNfseReescreveONumeroDeEstancia(string cnpj, string esperado)
        {
            ConsultarNfseFaixaEnvio envio = new ConsultarNfseFaixaEnvio();
            envio.Prestador = new tcIdentificacaoPrestador();
            envio.Prestador.CpfCnpj = new tcCpfCnpj();
            envio.Prestador.CpfCnpj.Item = cnpj;
            envio.Prestador.InscricaoMunicipal = "12345";
            envio.Faixa = new ConsultarNfseFaixaEnvioFaixa();
            envio.Faixa.NumeroNfseInicial = "2019000012345";

            nfse_webiss_cnfe.xsd.ConsultarNfseEnvio dest = new plugin_webiss().ConverteConsultarNfseEnvio(envio);

            Assert.Equal(esperado, dest.NumeroNfse);
            Assert.Equal(cnpj, dest.Prestador.Cnpj);
        }

        /// <summary>
        /// Here the municipality code, not the CNPJ, decides the rewrite: 2802106 turns
        /// 2019000012345 into 2019010012345, while 2800308 keeps it. The request Id pedido1 is
        /// expected to be replaced by that same number. The integer code 1 is expected as the
        /// string "1".
        /// </summary>
        [Theory]
        [InlineData(2802106, "2019010012345")]
        [InlineData(2800308, "2019000012345")]
        public void CancelarNfseReescreveONumeroDeEstancia(int codigoMunicipio, string esperado)
        {
            nfse_webiss_cane.xsd.CancelarNfseEnvio dest = new plugin_webiss().ConverteCancelarNfseEnvio(
                Cancelamento("2019000012345", TestesNumeroNfse.CNPJ_N, codigoMunicipio).CancelarNfseEnvio);

            Assert.Equal(esperado, dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero);
            Assert.Equal(esperado, dest.Pedido.InfPedidoCancelamento.Id);
            Assert.Equal("1", dest.Pedido.InfPedidoCancelamento.CodigoCancelamento);
        }

        /// <summary>
        /// The provider answer carries no namespace and only the note number. The expected gateway
        /// answer takes CNPJ, inscrição and municipality from the request built by Cancelamento. It
        /// reports CodigoCancelamento 2 although the request sent 1. For CNPJ_N the number
        /// 202600000000001 is expected to shrink to "1", while for CNPJ_S it is kept whole.
        /// </summary>
        [Theory]
        [InlineData(TestesNumeroNfse.CNPJ_N, "1")]
        [InlineData(TestesNumeroNfse.CNPJ_S, "202600000000001")]
        public void CancelarNfseRespostaComConfirmacao(string cnpj, string numero)
        {
            string resposta = new plugin_webiss().ConverteCancelarNfseRespostaOrig(
                "<CancelarNfseResposta><Cancelamento><Confirmacao><Pedido><InfPedidoCancelamento><IdentificacaoNfse><Numero>202600000000001</Numero>" +
                "</IdentificacaoNfse></InfPedidoCancelamento></Pedido></Confirmacao></Cancelamento></CancelarNfseResposta>",
                Cancelamento("202600000000001", cnpj, 2800308));

            Assert.Contains("<RetCancelamento><NfseCancelamento versao=\"2.01\"><Confirmacao><Pedido><InfPedidoCancelamento><IdentificacaoNfse>" +
                "<Numero>" + numero + "</Numero><CpfCnpj><Cnpj>" + cnpj + "</Cnpj></CpfCnpj><InscricaoMunicipal>12345</InscricaoMunicipal>" +
                "<CodigoMunicipio>2800308</CodigoMunicipio></IdentificacaoNfse><CodigoCancelamento>2</CodigoCancelamento>", resposta);
        }

        /// <summary>
        /// The first case expects the messages copied in order, with an empty Correcao added to the
        /// second one, which has none. The second case passes an unclosed root element and expects
        /// code E99. Neither case may produce a RetCancelamento.
        /// </summary>
        [Theory]
        [InlineData("<CancelarNfseResposta><ListaMensagemRetorno><MensagemRetorno><Codigo>E79</Codigo><Mensagem>Nota já cancelada</Mensagem><Correcao>-</Correcao></MensagemRetorno>" +
            "<MensagemRetorno><Codigo>E80</Codigo><Mensagem>Outra</Mensagem></MensagemRetorno></ListaMensagemRetorno></CancelarNfseResposta>",
            "<ListaMensagemRetorno><MensagemRetorno><Codigo>E79</Codigo><Mensagem>Nota já cancelada</Mensagem><Correcao>-</Correcao></MensagemRetorno>" +
            "<MensagemRetorno><Codigo>E80</Codigo><Mensagem>Outra</Mensagem><Correcao></Correcao></MensagemRetorno></ListaMensagemRetorno>")]
        [InlineData("<CancelarNfseResposta>", "<Codigo>E99</Codigo>")]
        public void CancelarNfseRespostaComMensagens(string respostaProvedor, string esperado)
        {
            string resposta = new plugin_webiss().ConverteCancelarNfseRespostaOrig(respostaProvedor, Cancelamento("123", TestesNumeroNfse.CNPJ_S, 2800308));

            Assert.Contains(esperado, resposta);
            Assert.DoesNotContain("RetCancelamento", resposta);
        }

        /// <summary>
        /// NFS-e do provedor, no namespace das respostas do WebISS
        /// </summary>
        private const string NFSE = "<ConsultarNfseResposta xmlns=\"http://www.abrasf.org.br/nfse\"><ListaNfse><CompNfse><Nfse><InfNfse Id=\"n1\">" +
            "<Numero>202600000000007</Numero><CodigoVerificacao>AB12CD</CodigoVerificacao>" +
            "<DataEmissaoRps>2026-12-10T00:00:00</DataEmissaoRps><NaturezaOperacao>4</NaturezaOperacao><Competencia>202612</Competencia>" +
            "<Servico><Valores><ValorServicos>1000</ValorServicos></Valores>" +
            "<Discriminacao>Consultoria</Discriminacao><MunicipioPrestacaoServico>2800308</MunicipioPrestacaoServico></Servico>" +
            "<TomadorServico><IdentificacaoTomador><CpfCnpj><Cpf>12345678909</Cpf></CpfCnpj></IdentificacaoTomador></TomadorServico>" +
            "</InfNfse></Nfse></CompNfse></ListaNfse></ConsultarNfseResposta>";

        /// <summary>
        /// Deserializes with XmlSerializer for the given type, so the root element name and
        /// namespace must match what that type's attributes declare; the WebISS response types are
        /// read this way in the tests below.
        /// </summary>
        public static T Le<T>(string xml)
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
        }

        /// <summary>
        /// Competencia carries only year and month and is expected as day 1 of that month.
        /// ExigibilidadeISS is expected to be 5 for this input, where NaturezaOperacao is 4.
        /// MunicipioPrestacaoServico is expected in Servico.CodigoMunicipio, and a Cpf element must
        /// set ItemElementName to Cpf.
        /// </summary>
        [Fact]
        public void ConsultarNfseRespostaComListaNfse()
        {
            ConsultarNfseFaixaResposta dest = new plugin_webiss().ConverteConsultarNfseResposta(Le<cnfr.ConsultarNfseResposta>(NFSE));

            tcInfNfse nfse = ((ConsultarNfseFaixaRespostaListaNfse)dest.Item).CompNfse[0].Nfse.InfNfse;
            Assert.Equal("n1", nfse.Id);
            Assert.Equal("202600000000007", nfse.Numero);
            Assert.Equal("AB12CD", nfse.CodigoVerificacao);
            tcInfDeclaracaoPrestacaoServico decl = nfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
            Assert.Equal(new DateTime(2026, 12, 1), decl.Competencia);
            Assert.Equal(5, decl.Servico.ExigibilidadeISS);
            Assert.Equal(2800308, decl.Servico.CodigoMunicipio);
            Assert.Equal(ItemChoiceType.Cpf, decl.Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName);
            Assert.Equal("12345678909", decl.Tomador.IdentificacaoTomador.CpfCnpj.Item);
        }

        /// <summary>
        /// DataHora is written day first with hour 14. The expected value keeps the first field as
        /// the day and 14 as the hour, which a 12-hour reading would not give. The Id c1 must pass
        /// through.
        /// </summary>
        [Fact]
        public void CancelarNfseRespostaComConfirmacaoDaTarde()
        {
            CancelarNfseResposta dest = new plugin_webiss().ConverteCancelarNfseResposta(Le<canr.CancelarNfseResposta>(
                "<CancelarNfseResposta xmlns=\"http://www.abrasf.org.br/nfse\"><Cancelamento><Confirmacao><Pedido><InfPedidoCancelamento Id=\"c1\">" +
                "<IdentificacaoNfse><Numero>202600000000001</Numero></IdentificacaoNfse><CodigoCancelamento>1</CodigoCancelamento></InfPedidoCancelamento></Pedido>" +
                "<InfConfirmacaoCancelamento><Sucesso>true</Sucesso><DataHora>13/12/2026 14:05:00</DataHora></InfConfirmacaoCancelamento>" +
                "</Confirmacao></Cancelamento></CancelarNfseResposta>"));

            tcConfirmacaoCancelamento conf = ((RetCancelamento)dest.Item).NfseCancelamento[0].Confirmacao;
            Assert.Equal(new DateTime(2026, 12, 13, 14, 5, 0), conf.DataHora);
            Assert.Equal("c1", conf.Pedido.InfPedidoCancelamento.Id);
        }

        /// <summary>
        /// The deserialized object holds two messages with no code or text, so the values can come
        /// only from the raw XML given as the second argument. The test expects them taken by
        /// position, the first message's text and the second's code and text. The test also expects
        /// Situacao 2 for this lote.
        /// </summary>
        [Fact]
        public void ConsultarLoteRpsRespostaSemCodigoTomaOsDoXml()
        {
            clrr.ConsultarLoteRpsResposta orig = new clrr.ConsultarLoteRpsResposta();
            clrr.ConsultarLoteRpsRespostaListaMensagemRetorno lista = new clrr.ConsultarLoteRpsRespostaListaMensagemRetorno();
            lista.MensagemRetorno = new clrr.tcMensagemRetorno[] { new clrr.tcMensagemRetorno(), new clrr.tcMensagemRetorno() };
            orig.Item = lista;

            ConsultarLoteRpsResposta dest = new plugin_webiss().ConverteConsultarLoteRpsResposta(orig,
                "<r><MensagemRetorno><Codigo>99999</Codigo><Mensagem>Lote em processamento</Mensagem></MensagemRetorno>" +
                "<MensagemRetorno><Codigo>A02</Codigo><Mensagem>Aguarde o processamento</Mensagem></MensagemRetorno></r>");

            Assert.Equal(2, dest.Situacao);
            tcMensagemRetorno[] mensagens = ((ListaMensagemRetorno)dest.Item).MensagemRetorno;
            Assert.Equal("Lote em processamento", mensagens[0].Mensagem);
            Assert.Equal("A02", mensagens[1].Codigo);
            Assert.Equal("Aguarde o processamento", mensagens[1].Mensagem);
        }

        /// <summary>
        /// Two filled messages must reach the gateway list in the same order and with the same code
        /// and text.
        /// </summary>
        [Fact]
        public void ConsultarNfseRespostaComMensagens()
        {
            cnfr.ConsultarNfseResposta orig = new cnfr.ConsultarNfseResposta();
            cnfr.ConsultarNfseRespostaListaMensagemRetorno lista = new cnfr.ConsultarNfseRespostaListaMensagemRetorno();
            lista.MensagemRetorno = new cnfr.tcMensagemRetorno[] { new cnfr.tcMensagemRetorno(), new cnfr.tcMensagemRetorno() };
            lista.MensagemRetorno[0].Codigo = "E10";
            lista.MensagemRetorno[0].Mensagem = "NFS-e inexistente";
            lista.MensagemRetorno[1].Codigo = "E11";
            lista.MensagemRetorno[1].Mensagem = "Prestador inválido";
            orig.Item = lista;

            ListaMensagemRetorno dest = (ListaMensagemRetorno)new plugin_webiss().ConverteConsultarNfseResposta(orig).Item;

            Assert.Equal(2, dest.MensagemRetorno.Length);
            Assert.Equal("E11", dest.MensagemRetorno[1].Codigo);
            Assert.Equal("Prestador inválido", dest.MensagemRetorno[1].Mensagem);
        }
    }
}
