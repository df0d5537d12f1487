/*
 * Drives each plugin_webiss operation the way the gateway calls it, against a local ServicoWebiss
 * started on a free loopback port. xUnit builds a new instance of the class for every test, so
 * each test gets a fresh service. The tests rely on its counters starting over: the first lote
 * sent gets protocol 1, and NFS-e numbers run 202600000000001, 202600000000002 in the order RPS
 * are processed. Helpers build the request objects, Envia and ConsultaLoteRps return the XML the
 * plugin writes into its ref argument, and Dispose stops the service. One test feeds raw
 * NfseServices replies straight to the plugin's Converte methods.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using nfsetipos;
using plugins;
using proxy_webiss;
using webiss;
using Xunit;
using canr = nfse_webiss_canr.xsd;
using clrr = nfse_webiss_clrr.xsd;
using cnfr = nfse_webiss_cnfr.xsd;
using crpr = nfse_webiss_crpr.xsd;

namespace tests
{
    /// <summary>
    /// Cada operação do plugin, chamada como o gateway a chama, contra o substituto do WebISS
    /// iniciado numa porta livre do loopback
    /// </summary>
    public class TestesServico : IDisposable
    {
        /// <summary>
        /// Because of CNPJ_N, plugin replies show Numero 1 or 2, while raw provider replies and the
        /// Converte results keep the full 202600000000001.
        /// </summary>
        private const string CNPJ = TestesNumeroNfse.CNPJ_N;
        /// <summary>
        /// Created with the test instance; Inicia in the constructor and Para in Dispose bracket
        /// its lifetime.
        /// </summary>
        private ServicoWebiss servico = new ServicoWebiss();
        private string url;
        private plugin_webiss plugin = new plugin_webiss();

        public TestesServico()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // Binding port 0 lets the operating system pick a free port. The listener is stopped
            // right away so ServicoWebiss can bind that same port.
            TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)livre.LocalEndpoint).Port + "/";
            livre.Stop();
            servico.Inicia(url);
        }

        public void Dispose()
        {
            servico.Para();
        }

        /// <summary>
        /// Returns a new object on each call, so requests built from it share no prestador
        /// instance.
        /// </summary>
        public static tcIdentificacaoPrestador Prestador()
        {
            tcIdentificacaoPrestador prestador = new tcIdentificacaoPrestador();
            prestador.CpfCnpj = new tcCpfCnpj();
            prestador.CpfCnpj.Item = CNPJ;
            prestador.InscricaoMunicipal = "12345";
            return prestador;
        }

        public static tcIdentificacaoRps IdentificacaoRps(string numero)
        {
            tcIdentificacaoRps rps = new tcIdentificacaoRps();
            rps.Numero = numero;
            rps.Serie = "A";
            rps.Tipo = 1;
            return rps;
        }

        /// <summary>
        /// Lote do prestador com um RPS de 1000,00 emitido em 10/12/2026 para cada número
        /// </summary>
        public static BeltaroEnviarLoteRpsEnvio Lote(string numeroLote, params string[] numerosRps)
        {
            // The complemento and each RPS both carry municipality 2800308, and QuantidadeRps
            // comes from the array length, so the count matches the list. For example, Lote("7",
            // "15", "16") yields lote Id L7 with RPS 15 and 16, each of series A and type 1.
            BeltaroEnviarLoteRpsEnvio envio = new BeltaroEnviarLoteRpsEnvio();
            envio.ComplementoLote = new ComplementoLote();
            envio.ComplementoLote.DadosPrestador = new tcDadosPrestador();
            envio.ComplementoLote.DadosPrestador.Endereco = new tcEndereco();
            envio.ComplementoLote.DadosPrestador.Endereco.CodigoMunicipio = 2800308;
            envio.EnviarLoteRpsEnvio = new EnviarLoteRpsEnvio();
            tcLoteRps lote = envio.EnviarLoteRpsEnvio.LoteRps = new tcLoteRps();
            lote.Id = "L" + numeroLote;
            lote.NumeroLote = numeroLote;
            lote.CpfCnpj = Prestador().CpfCnpj;
            lote.InscricaoMunicipal = "12345";
            lote.QuantidadeRps = numerosRps.Length;
            lote.ListaRps = new tcDeclaracaoPrestacaoServico[numerosRps.Length];
            for (int i = 0; i < numerosRps.Length; i++)
            {
                tcInfDeclaracaoPrestacaoServico inf = new tcInfDeclaracaoPrestacaoServico();
                inf.Rps = new tcInfRps();
                inf.Rps.IdentificacaoRps = IdentificacaoRps(numerosRps[i]);
                inf.Rps.DataEmissao = new DateTime(2026, 12, 10);
                inf.Servico = new tcDadosServico();
                inf.Servico.Valores = new tcValoresDeclaracaoServico();
                inf.Servico.Valores.ValorServicos = 1000;
                inf.Servico.Discriminacao = "Consultoria";
                inf.Servico.CodigoMunicipio = 2800308;
                inf.Prestador = Prestador();
                lote.ListaRps[i] = new tcDeclaracaoPrestacaoServico();
                lote.ListaRps[i].InfDeclaracaoPrestacaoServico = inf;
            }
            return envio;
        }

        public static BeltaroConsultarLoteRpsEnvio ConsultaLote(string protocolo)
        {
            BeltaroConsultarLoteRpsEnvio envio = new BeltaroConsultarLoteRpsEnvio();
            envio.ConsultarLoteRpsEnvio = new ConsultarLoteRpsEnvio();
            envio.ConsultarLoteRpsEnvio.Prestador = Prestador();
            envio.ConsultarLoteRpsEnvio.Protocolo = protocolo;
            return envio;
        }

        public static BeltaroConsultarNfseEnvio ConsultaNfse(string numero)
        {
            BeltaroConsultarNfseEnvio envio = new BeltaroConsultarNfseEnvio();
            envio.ConsultarNfseFaixaEnvio = new ConsultarNfseFaixaEnvio();
            envio.ConsultarNfseFaixaEnvio.Prestador = Prestador();
            envio.ConsultarNfseFaixaEnvio.Faixa = new ConsultarNfseFaixaEnvioFaixa();
            envio.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseInicial = numero;
            return envio;
        }

        /// <summary>
        /// The plugin writes the response XML into the ref string; every call in these tests passes
        /// null as the third argument.
        /// </summary>
        private string Envia(BeltaroEnviarLoteRpsEnvio envio)
        {
            string resposta = "";
            plugin.BeltaroEnviarLoteRps(envio, url, null, ref resposta);
            return resposta;
        }

        private string ConsultaLoteRps(string protocolo)
        {
            string resposta = "";
            plugin.BeltaroConsultarLoteRps(ConsultaLote(protocolo), url, null, ref resposta);
            return resposta;
        }

        [Fact]
        public void EnviarLoteRpsDevolveOProtocolo()
        {
            // Lote 7 with RPS 1 and 2 is the first lote this fresh service sees, so protocol 1 is
            // expected.
            string resposta = Envia(Lote("7", "1", "2"));

            Assert.Contains("<NumeroLote>7</NumeroLote>", resposta);
            Assert.Contains("<Protocolo>1</Protocolo>", resposta);
        }

        [Fact]
        public void EnviarLoteRpsSincronoDevolveANfse()
        {
            string resposta = "";
            // The synchronous call answers with the lote consult rather than the send reply. NFS-e
            // 202600000000001 appears as 1 because of CNPJ_N.
            plugin.BeltaroEnviarLoteRpsSincrono(Lote("7", "15"), url, null, 5, 1, ref resposta);

            Assert.Contains("<ConsultarLoteRpsResposta", resposta);
            Assert.Contains("<Situacao>4</Situacao><ListaNfse><CompNfse><Nfse versao=\"2.00\"><InfNfse><Numero>1</Numero>", resposta);
            Assert.Contains("<IdentificacaoRps><Numero>15</Numero><Serie>A</Serie><Tipo>1</Tipo></IdentificacaoRps><DataEmissao>2026-12-10T00:00:00</DataEmissao>", resposta);
        }

        [Fact]
        public void ConsultarLoteRpsDevolveANfseDoLote()
        {
            // RPS 15 gets NFS-e 1 under protocol 1. The second lote, protocol 2, sends RPS 16
            // marked as replacing RPS 15, so its NFS-e 2 names NFS-e 1 as substituted.
            Envia(Lote("7", "15"));
            BeltaroEnviarLoteRpsEnvio substituto = Lote("8", "16");
            substituto.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.RpsSubstituido = IdentificacaoRps("15");
            Envia(substituto);

            string resposta = ConsultaLoteRps("2");

            Assert.Contains("<Situacao>4</Situacao><ListaNfse><CompNfse><Nfse versao=\"2.00\"><InfNfse><Numero>2</Numero>", resposta);
            Assert.Contains("<NfseSubstituida>1</NfseSubstituida>", resposta);
            Assert.Contains("<IdentificacaoRps><Numero>16</Numero>", resposta);
        }

        [Fact]
        public void ConsultarNfseRpsDevolveANfseDoRps()
        {
            // RPS 15 and 16 in one lote receive NFS-e 1 and 2 in list order, so asking by RPS 16
            // must return number 2.
            Envia(Lote("7", "15", "16"));
            BeltaroConsultarNfseRpsEnvio envio = new BeltaroConsultarNfseRpsEnvio();
            envio.ConsultarNfseRpsEnvio = new ConsultarNfseRpsEnvio();
            envio.ConsultarNfseRpsEnvio.Prestador = Prestador();
            envio.ConsultarNfseRpsEnvio.IdentificacaoRps = IdentificacaoRps("16");
            string resposta = "";

            plugin.BeltaroConsultarNfseRps(envio, url, null, ref resposta);

            Assert.Contains("<ConsultarNfseRpsResposta", resposta);
            Assert.Contains("<CompNfse><Nfse versao=\"2.00\"><InfNfse><Numero>2</Numero>", resposta);
            Assert.Contains("<IdentificacaoRps><Numero>16</Numero>", resposta);
        }

        [Fact]
        public void ConsultarNfseDevolveANotaDoNumero()
        {
            Envia(Lote("7", "15", "16"));
            string resposta = "";

            // The request carries the provider's full number, while the reply shows it shortened
            // to 2.
            plugin.BeltaroConsultarNfse(ConsultaNfse("202600000000002"), url, null, ref resposta);

            Assert.Contains("<ConsultarNfseFaixaResposta", resposta);
            Assert.Contains("<ListaNfse><CompNfse><Nfse versao=\"2.00\"><InfNfse><Numero>2</Numero>", resposta);
            Assert.Contains("<IdentificacaoRps><Numero>16</Numero>", resposta);
        }

        /// <summary>
        /// A NFS-e do RPS 15 convertida: números, valor líquido sem o PIS e o IR retidos e o tomador
        /// </summary>
        private static void ConfereNota(tcInfNfse nfse)
        {
            // The Converte methods keep the full provider number, unlike the plugin's operation
            // replies.
            Assert.Equal("202600000000001", nfse.Numero);
            // 978.50 is 1000.00 minus PIS 6.50 minus IR 15.00, the values
            // RespostasLidasNasClassesDoWebissSaoConvertidas sets on RPS 15.
            Assert.Equal(978.50M, nfse.ValoresNfse.ValorLiquidoNfse);
            tcInfDeclaracaoPrestacaoServico decl = nfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
            Assert.Equal("15", decl.Rps.IdentificacaoRps.Numero);
            Assert.Equal(CNPJ, decl.Prestador.CpfCnpj.Item);
            Assert.Equal("44555666000172", decl.Tomador.IdentificacaoTomador.CpfCnpj.Item);
            Assert.Equal(2802106, decl.Tomador.Endereco.CodigoMunicipio);
            Assert.Equal("SE", decl.Tomador.Endereco.Uf);
        }

        [Fact]
        public void RespostasLidasNasClassesDoWebissSaoConvertidas()
        {
            BeltaroEnviarLoteRpsEnvio envio = Lote("7", "15");
            tcInfDeclaracaoPrestacaoServico inf = envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico;
            inf.Servico.Valores.ValorPis = 6.50M;
            inf.Servico.Valores.ValorIr = 15;
            inf.Tomador = new tcDadosTomador();
            inf.Tomador.IdentificacaoTomador = new tcIdentificacaoTomador();
            inf.Tomador.IdentificacaoTomador.CpfCnpj = new tcCpfCnpj();
            inf.Tomador.IdentificacaoTomador.CpfCnpj.Item = "44555666000172";
            inf.Tomador.Endereco = new tcEndereco();
            inf.Tomador.Endereco.CodigoMunicipio = 2802106;
            // The Specified flag has to be set for CodigoMunicipio to count as present; without it
            // the municipality check in ConfereNota would not see 2802106.
            inf.Tomador.Endereco.CodigoMunicipioSpecified = true;
            inf.Tomador.Endereco.Uf = "SE";
            inf.Tomador.Endereco.Cep = "49200000";
            Envia(envio);
            // Resending RPS 15 in lote 8 yields protocol 2, which the service processes with error
            // E10, giving the Situacao 3 case checked below.
            Envia(Lote("8", "15"));
            // Calls the NfseServices proxy directly with hand-written XML. The raw replies are
            // read into the WebISS classes by TestesConversao.Le and passed to each Converte
            // method, together with the raw text where the method takes it.
            NfseServices nfse = new NfseServices();
            nfse.Url = url;
            string prestador = "<Prestador><Cnpj>" + CNPJ + "</Cnpj><InscricaoMunicipal>12345</InscricaoMunicipal></Prestador>";

            string resp = nfse.ConsultarLoteRps("", "<ConsultarLoteRpsEnvio>" + prestador + "<Protocolo>1</Protocolo></ConsultarLoteRpsEnvio>");
            ConsultarLoteRpsResposta lote = plugin.ConverteConsultarLoteRpsResposta(TestesConversao.Le<clrr.ConsultarLoteRpsResposta>(resp), resp);
            Assert.Equal(4, lote.Situacao);
            ConfereNota(((ConsultarLoteRpsRespostaListaNfse)lote.Item).CompNfse[0].Nfse.InfNfse);

            resp = nfse.ConsultarLoteRps("", "<ConsultarLoteRpsEnvio>" + prestador + "<Protocolo>2</Protocolo></ConsultarLoteRpsEnvio>");
            lote = plugin.ConverteConsultarLoteRpsResposta(TestesConversao.Le<clrr.ConsultarLoteRpsResposta>(resp), resp);
            Assert.Equal(3, lote.Situacao);
            // A failed lote carries a ListaMensagemRetorno in Item instead of a ListaNfse.
            Assert.Equal("E10", ((ListaMensagemRetorno)lote.Item).MensagemRetorno[0].Codigo);
            Assert.Equal("RPS 15-A-1 já informado.", ((ListaMensagemRetorno)lote.Item).MensagemRetorno[0].Mensagem);

            // The same note, reached first by RPS and then by number, must convert to the same
            // content.
            ConfereNota(((tcCompNfse)plugin.ConverteConsultarNfseRpsResposta(TestesConversao.Le<crpr.ConsultarNfseRpsResposta>(nfse.ConsultarNfsePorRps("",
                "<ConsultarNfseRpsEnvio><IdentificacaoRps><Numero>15</Numero><Serie>A</Serie><Tipo>1</Tipo></IdentificacaoRps>" + prestador + "</ConsultarNfseRpsEnvio>"))).Item).Nfse.InfNfse);
            ConfereNota(((ConsultarNfseFaixaRespostaListaNfse)plugin.ConverteConsultarNfseResposta(TestesConversao.Le<cnfr.ConsultarNfseResposta>(nfse.ConsultarNfse("",
                "<ConsultarNfseEnvio>" + prestador + "<NumeroNfse>202600000000001</NumeroNfse></ConsultarNfseEnvio>"))).Item).CompNfse[0].Nfse.InfNfse);

            CancelarNfseResposta cancelamento = plugin.ConverteCancelarNfseResposta(TestesConversao.Le<canr.CancelarNfseResposta>(nfse.CancelarNfse("",
                "<CancelarNfseEnvio><Pedido><InfPedidoCancelamento Id=\"202600000000001\"><IdentificacaoNfse><Numero>202600000000001</Numero><Cnpj>" + CNPJ +
                "</Cnpj><InscricaoMunicipal>12345</InscricaoMunicipal><CodigoMunicipio>2800308</CodigoMunicipio></IdentificacaoNfse>" +
                "<CodigoCancelamento>1</CodigoCancelamento></InfPedidoCancelamento></Pedido></CancelarNfseEnvio>")));
            // The confirmation keeps the full number both in IdentificacaoNfse and as the pedido
            // Id, and holds the CNPJ inside CpfCnpj.
            tcConfirmacaoCancelamento conf = ((RetCancelamento)cancelamento.Item).NfseCancelamento[0].Confirmacao;
            Assert.Equal("202600000000001", conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero);
            Assert.Equal(CNPJ, conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item);
            Assert.Equal("202600000000001", conf.Pedido.InfPedidoCancelamento.Id);
        }

        [Fact]
        public void TimeoutDoConfiguradorNoLog()
        {
            // The plugin logs the timeout change to standard error. The writer is swapped only
            // around the call and restored in finally, so a failing call does not leave
            // Console.Error redirected for later tests.
            StringWriter log = new StringWriter();
            TextWriter erro = Console.Error;
            Console.SetError(log);
            try { Envia(Lote("7", "15")); }
            finally { Console.SetError(erro); }

            // Expects the timeout of 100000 to be replaced by 30000.
            Assert.Contains("Timeout original: 100000; alterado para: 30000", log.ToString());
        }

        [Fact]
        public void CancelarNfseConfirmaOPedido()
        {
            Envia(Lote("7", "15"));
            string resposta = "";

            // TestesConversao.Cancelamento builds the pedido for full number 202600000000001, and
            // the reply wraps the CNPJ in CpfCnpj.
            plugin.BeltaroCancelarNfse(TestesConversao.Cancelamento("202600000000001", CNPJ, 2800308), url, null, ref resposta);

            Assert.Contains("<CpfCnpj><Cnpj>" + CNPJ + "</Cnpj></CpfCnpj><InscricaoMunicipal>12345</InscricaoMunicipal><CodigoMunicipio>2800308</CodigoMunicipio>", resposta);
            // Cancelling the same note a second time is refused with E79.
            plugin.BeltaroCancelarNfse(TestesConversao.Cancelamento("202600000000001", CNPJ, 2800308), url, null, ref resposta);
            Assert.Contains("<ListaMensagemRetorno><MensagemRetorno><Codigo>E79</Codigo>", resposta);
        }

        [Fact]
        public void LoteRecusadoDevolveAsMensagens()
        {
            BeltaroEnviarLoteRpsEnvio envio = Lote("7", "15");
            // Without the inscrição municipal the service rejects the lote at send time with E47
            // and issues no protocol. The synchronous call still answers as a lote consult
            // carrying that error.
            envio.EnviarLoteRpsEnvio.LoteRps.InscricaoMunicipal = null;

            string resposta = Envia(envio);

            Assert.Contains("<EnviarLoteRpsResposta", resposta);
            Assert.Contains("<ListaMensagemRetorno><MensagemRetorno><Codigo>E47</Codigo>", resposta);
            Assert.DoesNotContain("<Protocolo>", resposta);
            plugin.BeltaroEnviarLoteRpsSincrono(envio, url, null, 5, 1, ref resposta);
            Assert.Contains("<ConsultarLoteRpsResposta", resposta);
            Assert.Contains("<Codigo>E47</Codigo>", resposta);
        }

        [Fact]
        public void LoteProcessadoComErroDevolveSituacao3()
        {
            Envia(Lote("7", "15"));
            BeltaroEnviarLoteRpsEnvio envio = Lote("8", "15", "16");
            // The blank description on RPS 16 and the repeated RPS 15 are not caught at send time,
            // so the lote still gets protocol 2. Both errors, E10 and then E15, show up only on
            // the consult, with Situacao 3.
            envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[1].InfDeclaracaoPrestacaoServico.Servico.Discriminacao = "";

            Assert.Contains("<Protocolo>2</Protocolo>", Envia(envio));
            string resposta = ConsultaLoteRps("2");

            Assert.Contains("<Situacao>3</Situacao><ListaMensagemRetorno><MensagemRetorno><Codigo>E10</Codigo><Mensagem>RPS 15-A-1 já informado.</Mensagem>", resposta);
            Assert.Contains("<Codigo>E15</Codigo><Mensagem>RPS 16-A-1: discriminação do serviço não informada.</Mensagem>", resposta);
        }

        [Fact]
        public void NotaInexistenteDevolveMensagem()
        {
            Envia(Lote("7", "15"));
            string resposta = "";

            // Number 202600000000099 was never issued, so the consult and the cancel both answer
            // E78, each in its own response type.
            plugin.BeltaroConsultarNfse(ConsultaNfse("202600000000099"), url, null, ref resposta);
            Assert.Contains("<ConsultarNfseFaixaResposta", resposta);
            Assert.Contains("<ListaMensagemRetorno><MensagemRetorno><Codigo>E78</Codigo>", resposta);

            plugin.BeltaroCancelarNfse(TestesConversao.Cancelamento("202600000000099", CNPJ, 2800308), url, null, ref resposta);
            Assert.Contains("<CancelarNfseResposta", resposta);
            Assert.Contains("<ListaMensagemRetorno><MensagemRetorno><Codigo>E78</Codigo>", resposta);
        }
    }
}
