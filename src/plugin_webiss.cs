/*
 * Translates the integrator's generic NFS-e requests into a municipal web service's request
 * classes and turns the service's replies back into the integrator's response XML. The Beltaro*
 * operations follow one pipeline. They convert the request, serialize it with XmlSerializer and
 * rewrite namespace declarations by string replacement. They then send it through a new
 * NfseServices proxy with a fixed header, a client certificate and an optional per-CNPJ timeout,
 * parse the reply with XmlDocument and build the answer by string concatenation. The synchronous
 * send chains a lot send, repeated situation queries and a final lot query. Returned note numbers
 * are shortened or kept according to a per-company flag read from integrador_nfse.xml, and
 * reply-parsing failures come back as an E99 message.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Net.Security;
using nfsetipos;
using nfsecomum;
using proxy_webiss;
using System.Net;

namespace plugins
{
    /// <summary>
    /// Implements the gateway's plugin contract. Apart from the protocolo field, the instance keeps
    /// no state between calls: each service call builds its own proxy and request. The static
    /// helpers near the end are shared by the reply-building code of several operations.
    /// </summary>
    public class plugin_webiss : IPluginSolucao
    {
        /// <summary>
        /// Handed to the caller as text by Versao, so any comparison made with it is a string
        /// comparison.
        /// </summary>
        private const string VERSAONOVA = "6";
        /// <summary>v6 29/07/2020</summary>
        private const string VERSAO = "v6 29/07/2020";

        private const string NAMESPACE = "";
        /// <summary>
        /// Sent unchanged as the header argument of all six service calls in this class: lot send,
        /// lot query, query by RPS, range query, cancellation and situation query. Editing it
        /// changes the header of every request at once.
        /// </summary>
        private const string CABECALHO = "<cabecalho versao=\"1\"><versaoDados>\"1\"</versaoDados></cabecalho>";
        /// <summary>
        /// Municipality code that triggers the note-number rewrite. ConverteConsultarNfseEnvio
        /// compares it with the configurator key of the provider's CNPJ, and
        /// ConverteCancelarNfseEnvio compares it with the CodigoMunicipio of the note being
        /// cancelled.
        /// </summary>
        private const int ESTANCIA = 2802106;
        /// <summary>
        /// Written only by ConverteEnviarLoteRpsResposta when it meets a Protocolo item. It is
        /// instance state, so it survives between calls on the same object. The synchronous send
        /// declares a local of the same name and does not touch this field.
        /// </summary>
        private string protocolo;

        /// <summary>
        /// Versão da especificação abrasf que o plugin implementa
        /// O Gateway somente chamará plugins com versões compatíveis com a definição do município
        /// </summary>
        /// <param name="versao">Versão da especificação implementada</param>
        public void Versao(ref string versao)
        {
            // Assigned through the ref parameter; the caller's variable receives the constant.
            versao = VERSAONOVA;
        }

        /// <summary>
        /// Retorno das URL para comunicação
        /// </summary>
        /// <param name="producao">URL real de produção</param>
        /// <param name="homologacao">>URL de homologação, ou vazio se o município não disponibiliza</param>
        public void RetornaURLs(ref string producao, ref string homologacao)
        {
			// Neither string is read by the operations below: they talk to whatever url argument
			// the caller passes in.
			producao = "https://www7.webiss.com.br/MUNICIPIOUF_wsnfse/nfseServices.svc";
			homologacao = "https://www7.webiss.com.br/MUNICIPIOUF_wsnfse_homolog/nfseServices.svc";
		}

        #region Validacao de certificado

        /// <summary>
        /// Evento para validar o certificado no handshake do SSL.
        /// </summary>
        private static bool ValidaCertificado(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            // nome do certificado
            Log.WriteLine("Validando certificado: " + certificate.GetName());

            // The handshake is accepted only when the platform reported no policy errors at all. A
            // name mismatch, a broken chain or a missing certificate makes it return false. The
            // certificate name is logged before the decision, so rejected servers can be
            // identified in the log.
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        #endregion //validacao certificado

        /// <summary>
        /// Enviar o RPS assíncrono
        /// </summary>
        /// <param name="envio">Estrutura do EnviarLoteRps original</param>
        /// <param name="url">URL do web service</param>
        /// <param name="certificado">Certificado digital</param>
        /// <param name="resposta">Xml de resposta</param>
        public void BeltaroEnviarLoteRps(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            // VERSAO goes into the log line so the log shows which plugin build handled the
            // request.
            Log.WriteLine("plugin_webiss BeltaroEnviarLoteRps " + VERSAO);

            // The whole envio is passed alongside the inner request because the converter needs
            // ComplementoLote (the provider's address municipality) to decide NaturezaOperacao and
            // the ISS special case. Conversion errors here are not caught, so for example a
            // non-numeric CEP throws out of this method.
            nfse_webiss_elre.xsd.EnviarLoteRpsEnvio novolote =
                ConverteEnviarLoteRpsEnvio(envio.EnviarLoteRpsEnvio, envio);

            // 512000 is only the stream's starting capacity; MemoryStream grows if the serialized
            // lot is bigger, and Length reflects the bytes actually written. The stream is rewound
            // so the single Read below copies everything into the array, and the bytes are decoded
            // as UTF-8.
            System.IO.Stream s = new System.IO.MemoryStream(512000);
            System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(nfse_webiss_elre.xsd.EnviarLoteRpsEnvio));
            xs.Serialize(s, novolote);
            s.Seek(0, System.IO.SeekOrigin.Begin);
            byte[] aRetorno = new byte[s.Length];
            s.Read(aRetorno, 0, (int)s.Length);
            string xmlEnvio = System.Text.Encoding.UTF8.GetString(aRetorno);

            // Logs the text straight from the serializer, before the namespace rewrites, so the
            // log shows both forms.
            Log.WriteLine("ENVIO convertido\r\n" + xmlEnvio);

            // Removes the default-namespace declaration that the serializer writes on elements of
            // the complex-types schema. Those elements then inherit the default namespace of their
            // ancestors. Together with the next replacement, the whole lot ends up in the one
            // target namespace.
            xmlEnvio = xmlEnvio.Replace("xmlns=\"http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd\"", "");

            // Swaps the root's default namespace for the one the service expects. Both
            // replacements match the exact attribute text, so a serializer that wrote a prefix
            // instead of a default namespace would leave the document unchanged.
            xmlEnvio = xmlEnvio.Replace("xmlns=\"http://www.issnetonline.com.br/webserviceabrasf/vsd/servico_enviar_lote_rps_envio.xsd\"", "xmlns=\"http://www.abrasf.org.br/nfse\"");

            Log.WriteLine("ENVIO alterado\r\n" + xmlEnvio);

            // Reparses the rewritten text with external resolution switched off. With whitespace
            // preservation left at its default, the serializer's indentation is dropped, so
            // OuterXml yields a compact string. Malformed text after the replacements throws here,
            // before anything is sent.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlEnvio);
            xmlEnvio = xmlDoc.OuterXml;
            

            // A new proxy per call keeps Url, certificates and timeout from leaking between
            // operations or providers.
            NfseServices nfse = new NfseServices();

            nfse.Url = url;

            // ServicePointManager settings are process-wide statics, so these two lines affect
            // every HttpWebRequest in the application domain. They disable the Expect:
            // 100-continue handshake and force TLS 1.2. They are repeated before each call in this
            // class, so whichever ran last wins for all connections.
            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            // The client certificate is attached only when the URL starts with the exact lowercase
            // text https. The test is case-sensitive, so a URL written in capitals goes out
            // without the certificate.
            if (url.StartsWith("https")) {
                nfse.ClientCertificates.Add(certificado);
            }

            // The timeout is looked up in the configurator complements under the key Timeout,
            // indexed by the lot's CPF/CNPJ text. An empty or non-numeric value makes TryParse
            // leave 0. Zero or a negative number keeps the proxy's own default; a value of 30000,
            // for example, replaces it as-is.
            int timeout = 0;
            int.TryParse(Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item, "Timeout").Trim(), out timeout);

            if (timeout > 0)
            {
                Log.WriteLine("Timeout original: " + nfse.Timeout + "; alterado para: " + timeout);
                nfse.Timeout = timeout;
            }

			// The network call sits outside the try below, so connection, TLS or SOAP faults
			// propagate to the caller instead of becoming an E99 response.
			string resp = nfse.RecepcionarLoteRps(CABECALHO, xmlEnvio);

			Log.WriteLine("RESPOSTA\r\n" + resp);

            XmlDocument resultXml = new XmlDocument();
            resultXml.XmlResolver = null;
            // Lookups use local names with the "*" namespace wildcard, so they match prefixed or
            // default-namespaced elements at any depth of the reply.
            XmlNodeList protocoloDocumento = null;
            XmlNodeList numeroLote = null;
            XmlNodeList dataRecebimento = null;
            XmlNodeList xMensagem = null;
            try
            {
                resultXml.LoadXml(resp);
                protocoloDocumento = resultXml.GetElementsByTagName("Protocolo", "*");
                numeroLote = resultXml.GetElementsByTagName("NumeroLote", "*");
                dataRecebimento = resultXml.GetElementsByTagName("DataRecebimento", "*");
                xMensagem = resultXml.GetElementsByTagName("MensagemRetorno", "*");


                // A Protocolo element means the lot was accepted. NumeroLote and DataRecebimento
                // are then read at index 0 without a count check: if either is missing, the
                // indexer yields null, InnerText throws, and the catch turns the reply into an E99
                // message.
                if (protocoloDocumento != null && protocoloDocumento.Count > 0)
                {
                    // The three values are inserted as raw text, while the message branch below
                    // escapes its values.
                    resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                                "<EnviarLoteRpsResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                                "<NumeroLote>" + numeroLote[0].InnerText + "</NumeroLote>" +
                                "<DataRecebimento>" + dataRecebimento[0].InnerText + "</DataRecebimento>" +
                                "<Protocolo>" + protocoloDocumento[0].InnerText + "</Protocolo>" +
                                "</EnviarLoteRpsResposta>";
                }
                else if (xMensagem != null && xMensagem.Count > 0)
                {
                    // Each MensagemRetorno contributes its first three child nodes, taken by
                    // position as Codigo, Mensagem and Correcao whatever their names. Text is
                    // escaped with SecurityElement.Escape, so a message containing "<" or "&"
                    // stays well-formed. A message with only two children makes Item(2) null, and
                    // the catch answers E99.
                    string mensagem = "";
                    foreach (XmlNode xRetorno in xMensagem)
                    {
                        mensagem += "<MensagemRetorno>" +
                                    "<Codigo>" + System.Security.SecurityElement.Escape(xRetorno.ChildNodes.Item(0).InnerText) + "</Codigo>" +
                                    "<Mensagem>" + System.Security.SecurityElement.Escape(xRetorno.ChildNodes.Item(1).InnerText) + "</Mensagem>" +
                                    "<Correcao>" + System.Security.SecurityElement.Escape(xRetorno.ChildNodes.Item(2).InnerText) + "</Correcao>" +
                                    "</MensagemRetorno>";
                    }
                    // All collected messages go into one ListaMensagemRetorno under the
                    // integrator's response namespace, which differs from the namespace used in
                    // the request.
                    resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                                "<EnviarLoteRpsResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                                "<ListaMensagemRetorno>" + mensagem + "</ListaMensagemRetorno>" +
                                "</EnviarLoteRpsResposta>";
                }
                else
                {
                    // Neither Protocolo nor MensagemRetorno: the catch answers E99.
                    throw new System.Exception("Resposta sem Protocolo e sem MensagemRetorno");
                }
            }
            catch (System.Exception ex)
            {
                // The exception text goes into the log and into Correcao. This fallback has no XML
                // declaration, unlike the two success shapes above.
                Log.WriteLine("Nota com erro 2: catch: " + ex.Message);
                resposta = "<EnviarLoteRpsResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno>" +
                            "<MensagemRetorno>" +
                            "<Codigo>E99</Codigo>" +
                            "<Mensagem>Verficiar Log do integrador para identificar erro</Mensagem>" +
                            "<Correcao>" + ex.Message + "</Correcao>" +
                            "</MensagemRetorno></ListaMensagemRetorno></EnviarLoteRpsResposta>";
            }
        }

        /// <summary>
        /// Enviar o RPS no modo síncrono
        /// </summary>
        /// <param name="envio">Estrutura do EnviarLoteRps original</param>
        /// <param name="url">URL do web service</param>
        /// <param name="certificado">Certificado digital</param>
        /// <param name="resposta">Xml de resposta</param>
        public void BeltaroEnviarLoteRpsSincrono(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta)
        {
            // Sends the lot first. If the send reply has no <Protocolo>, only the root element
            // name is swapped, so the error list comes back shaped as a lot-query response.
            // Otherwise the protocol is used to poll the lot's situation up to tentativas times,
            // intervalo seconds apart. Then either a "not received/not processed" message is
            // returned or the full lot query is delegated to BeltaroConsultarLoteRps.
            Log.WriteLine("plugin_webiss BeltaroEnviarLoteRpsSincrono " + VERSAO);

            //converte o xml original em um para envio ao webiss
            BeltaroEnviarLoteRps(envio, url, certificado, ref resposta);

            //Verifica se retornou o protocolo
            if (!resposta.Contains("<Protocolo>"))
            {
                //transforma o EnviarLoteRpsResposta em um ConsultarLoteRpsResposta
                resposta = resposta.Replace("EnviarLoteRpsResposta", "ConsultarLoteRpsResposta");
            }
            else
            {
                // The tags are located by plain text search, which works because the send reply
                // was built by this class with exactly one unprefixed Protocolo.
                int inicioTag;
                int fimTag;

                //busca o protocolo
                inicioTag = resposta.IndexOf("<Protocolo>") + 11;
                // For "<Protocolo>123</Protocolo>" at the start, inicioTag is 0 + 11 = 11 and
                // fimTag is 14, so Substring(11, 3) gives "123". The 11 is the length of the
                // opening tag.
                fimTag = resposta.IndexOf("</Protocolo>");
                // This local hides the protocolo field, so the field is not updated by the
                // synchronous send.
                string protocolo = resposta.Substring(inicioTag, fimTag - inicioTag);

				// Builds a lot-query request from the original lot's provider identity and the new
				// protocol. The same object serves for polling and for the final
				// BeltaroConsultarLoteRps call.
				BeltaroConsultarLoteRpsEnvio cl = new BeltaroConsultarLoteRpsEnvio();
				cl.ConsultarLoteRpsEnvio = new ConsultarLoteRpsEnvio();
				cl.ConsultarLoteRpsEnvio.Prestador = new tcIdentificacaoPrestador();
				cl.ConsultarLoteRpsEnvio.Prestador.CpfCnpj = new tcCpfCnpj();
				cl.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item = envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item;
				cl.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.ItemElementName = envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.ItemElementName;
				cl.ConsultarLoteRpsEnvio.Prestador.InscricaoMunicipal = envio.EnviarLoteRpsEnvio.LoteRps.InscricaoMunicipal;
				cl.ConsultarLoteRpsEnvio.Protocolo = protocolo;

				// The defaults cover replies that never carry <Situacao>: situacao stays "1" and
				// recebido stays false. The method then ends with resposta holding the last raw
				// situation reply. When tentativas is zero or negative, the loop doesn't run and
				// resposta is still the send response with the protocol.
				string situacao = "1";
				bool recebido = false;

				// Sleeping happens only after a reply whose situation is neither 3 nor 4,
				// including after the last attempt. A reply without <Situacao> is retried at once.
				// With tentativas 3, intervalo 5 and situation 2 every time, that is three queries
				// and 15 seconds of sleep.
				for (int i=0; i < tentativas; i++)
                {
                    resposta = ConsultarSituacaoLoteRps(cl, url, certificado);

                    //busca a situacao do lote pelo retorno
                    if (resposta.Contains("<Situacao>"))
                    {
                        recebido = true;

                        // The 10 is the length of "<Situacao>". The value is whatever text sits
                        // between the first opening tag and the first closing tag in the raw
                        // reply.
                        inicioTag = resposta.IndexOf("<Situacao>") + 10;
                        fimTag = resposta.IndexOf("</Situacao>");
                        situacao = resposta.Substring(inicioTag, fimTag - inicioTag);
                        Log.WriteLine("Situacao: " + situacao);

                        // Situations 3 and 4 end the polling early; any other text keeps polling.
                        if (situacao.Equals("3") || situacao.Equals("4"))
                            break;

                        // intervalo is in seconds, converted to milliseconds. Thread.Sleep blocks
                        // the calling thread for the whole wait.
                        System.Threading.Thread.Sleep(intervalo * 1000);
                    }
                }

                //1-Lote não recebido, 2-Lote não processado
                if (situacao.Equals("1") || situacao.Equals("2"))
                {
                    // When the service did report situation 1 or 2, resposta is replaced by the
                    // fixed E99 lot-status message. Without any Situacao, the raw reply is left as
                    // the answer.
                    if (recebido)
                    {
                        resposta = LoteNaoProcessado(situacao);
                    }
                }
                else
                {
                    // Any other situation text, 3 and 4 included, leads to the full lot query.
                    // That method asks for the situation once more before fetching the lot.
                    BeltaroConsultarLoteRps(cl, url, certificado, ref resposta);
                }
            }
        }

        /// <summary>
        /// Consulta o lote de RPS
        /// </summary>
        /// <param name="envio">Estrutura do ConsultarLoteRps original</param>
        /// <param name="url">URL do web service</param>
        /// <param name="certificado">Certificado digital</param>
        /// <param name="resposta">Xml de resposta</param>
        public void BeltaroConsultarLoteRps(BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            // Queries the lot's situation first and fetches the lot only when it is past
            // situations 1 and 2. The reply is answered in one of three shapes: a ListaNfse
            // reported as situation 4, a message list with situation 3 or 2, or an E99 with
            // situation 1 when parsing fails.
            Log.WriteLine("plugin_webiss BeltaroConsultarLoteRps " + VERSAO);

            // Copies the provider identity and protocol into a new request so the situation query
            // cannot alter the caller's object.
            BeltaroConsultarLoteRpsEnvio cl = new BeltaroConsultarLoteRpsEnvio();
            cl.ConsultarLoteRpsEnvio = new ConsultarLoteRpsEnvio();
            cl.ConsultarLoteRpsEnvio.Prestador = new tcIdentificacaoPrestador();
            cl.ConsultarLoteRpsEnvio.Prestador.CpfCnpj = new tcCpfCnpj();
            cl.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item = envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item;
            cl.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.ItemElementName = envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.ItemElementName;
            cl.ConsultarLoteRpsEnvio.Prestador.InscricaoMunicipal = envio.ConsultarLoteRpsEnvio.Prestador.InscricaoMunicipal;
            cl.ConsultarLoteRpsEnvio.Protocolo = envio.ConsultarLoteRpsEnvio.Protocolo;

            // resposta is set here so that, if no Situacao comes back, the raw situation reply is
            // what the caller receives.
            resposta = ConsultarSituacaoLoteRps(cl, url, certificado);

            string situacao = "1";
            bool recebido = false;

            //busca a situacao do lote pelo retorno
            if (resposta.Contains("<Situacao>"))
            {
                recebido = true;

                // Same text extraction as in the synchronous send: 10 is the length of
                // "<Situacao>".
                int inicioTag = resposta.IndexOf("<Situacao>") + 10;
                int fimTag = resposta.IndexOf("</Situacao>");
                situacao = resposta.Substring(inicioTag, fimTag - inicioTag);
                Log.WriteLine("Situacao: " + situacao);
            }


            //1-Lote não recebido
            //2-Lote não processado
            if (situacao.Equals("1") || situacao.Equals("2"))
            {
                // Situation 1 or 2 actually reported becomes the fixed E99 lot-status message. An
                // unreported situation leaves the raw reply in resposta.
                if (recebido)
                {
                    resposta = LoteNaoProcessado(situacao);
                }
            }
            else
            {
                //converte o xml original em um para envio ao webiss
                nfse_webiss_clre.xsd.ConsultarLoteRpsEnvio consulta = ConverteConsultarLoteRpsEnvio(envio.ConsultarLoteRpsEnvio);

                // Same serialize, rewind and decode sequence as in the lot send, for the lot-query
                // class.
                System.IO.Stream s = new System.IO.MemoryStream(512000);
                System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(nfse_webiss_clre.xsd.ConsultarLoteRpsEnvio));
                xs.Serialize(s, consulta);
                s.Seek(0, System.IO.SeekOrigin.Begin);
                byte[] aRetorno = new byte[s.Length];
                s.Read(aRetorno, 0, (int)s.Length);
                string xmlEnvio = System.Text.Encoding.UTF8.GetString(aRetorno);
                // The namespace rewrite mirrors the lot send, with the lot-query schema's
                // namespace replaced by the target one.
                xmlEnvio = xmlEnvio.Replace("xmlns=\"http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd\"", "");
                xmlEnvio = xmlEnvio.Replace("xmlns=\"http://www.issnetonline.com.br/webserviceabrasf/vsd/servico_consultar_lote_rps_envio.xsd\"", "xmlns=\"http://www.abrasf.org.br/nfse\"");
                Log.WriteLine("ENVIO convertido\r\n" + xmlEnvio);

                // The load only checks that the rewritten text parses. The payload sent below is
                // xmlEnvio as serialized, indentation included.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xmlEnvio);

                NfseServices nfse = new NfseServices();

                nfse.Url = url;

                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                if (url.StartsWith("https"))
                {
                    nfse.ClientCertificates.Add(certificado);
                }

                int timeout = 0;
                int.TryParse(Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item, "Timeout").Trim(), out timeout);

                if (timeout > 0)
                {
                    Log.WriteLine("Timeout original: " + nfse.Timeout + "; alterado para: " + timeout);
                    nfse.Timeout = timeout;
                }

                // Outside the try, so transport failures propagate to the caller.
                string resp = nfse.ConsultarLoteRps(CABECALHO, xmlEnvio);

                Log.WriteLine("RESPOSTA\r\n" + resp);

                try
                {
                    XmlDocument outdoc = new XmlDocument();
                    outdoc.XmlResolver = null;
                    outdoc.LoadXml(resp);
                    // A ListaNfse anywhere in the reply is reported as situation 4. MontaCompNfse
                    // builds one CompNfse from the first matching elements of the reply, so a lot
                    // with several notes still yields a single CompNfse.
                    XmlNodeList nl = outdoc.GetElementsByTagName("ListaNfse", "*");
                    if (nl != null && nl.Count > 0)
                    {
                        resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                                        "<ConsultarLoteRpsResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                                        "<Situacao>4</Situacao><ListaNfse>" + MontaCompNfse(resp, envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item) + "</ListaNfse>" +
                                        "</ConsultarLoteRpsResposta>";
                    }
                    else
                    {
                        // Without ListaNfse, the MensagemRetorno elements are relayed and
                        // situation 3 is the default. resp is reused as the message accumulator.
                        nl = outdoc.GetElementsByTagName("MensagemRetorno", "*");
                        situacao = "3";
                        resp = "";
                        foreach (XmlNode n in nl)
                        {
                            // Children are taken by position as code, message and correction and
                            // escaped. A message with fewer than three children throws here and
                            // ends in the E99 catch.
                            resp += "<MensagemRetorno><Codigo>" + System.Security.SecurityElement.Escape(n.ChildNodes.Item(0).InnerText) + "</Codigo>" +
                                "<Mensagem>" + System.Security.SecurityElement.Escape(n.ChildNodes.Item(1).InnerText) + "</Mensagem>" +
                                "<Correcao>" + System.Security.SecurityElement.Escape(n.ChildNodes.Item(2).InnerText) + "</Correcao></MensagemRetorno>";
                            // One message with code A02 or E4 turns the whole response into
                            // situation 2. Other codes leave 3. The comparison uses the raw code
                            // text, before escaping.
                            if (n.ChildNodes.Item(0).InnerText.Equals("A02") || n.ChildNodes.Item(0).InnerText.Equals("E4")) situacao = "2";
                        }

                        // The situation is written ahead of the message list inside the same root.
                        resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                                    "<ConsultarLoteRpsResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                                    "<Situacao>" + situacao + "</Situacao><ListaMensagemRetorno>" + resp + "</ListaMensagemRetorno>" +
                                    "</ConsultarLoteRpsResposta>";
                    }
                }
                catch (System.Exception ex)
                {
                    // Parsing or building failures, including those raised in MontaCompNfse, are
                    // reported as situation 1 with an E99 message carrying the exception text.
                    Log.WriteLine("Nota com erro 2: catch: " + ex.Message);
                    resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                    "<ConsultarLoteRpsResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                    "<Situacao>1</Situacao><ListaMensagemRetorno>" +
                        "<MensagemRetorno>" +
                            "<Codigo>E99</Codigo>" +
                            "<Mensagem>Erro de exceção no plugin_webiss</Mensagem>" +
                            "<Correcao>" + ex.Message + "</Correcao>" +
                        "</MensagemRetorno>" +
                    "</ListaMensagemRetorno>" +
                    "</ConsultarLoteRpsResposta>";
                }
            }
        }

        /// <summary>
        /// Consulta uma nota fiscal que foi gerada a partir de um RPS específico
        /// </summary>
        /// <param name="envio">Estrutura do ConsultarNfseRpsEnvio original</param>
        /// <param name="url">URL do web service</param>
        /// <param name="certificado">Certificado digital</param>
        /// <param name="resposta">Xml de resposta</param>
        public void BeltaroConsultarNfseRps(BeltaroConsultarNfseRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            // Queries the note generated from one RPS. The reply is either a CompNfse built by
            // MontaCompNfse placed directly under the root, or the relayed message list. Transport
            // errors propagate; reply-handling errors become E99.
            Log.WriteLine("plugin_webiss BeltaroConsultarNfseRps " + VERSAO);

            //converte o xml original em um para envio ao webiss
            nfse_webiss_crpe.xsd.ConsultarNfseRpsEnvio consulta = ConverteConsultarNfseRpsEnvio(envio.ConsultarNfseRpsEnvio);

            // Serialize, rewind and decode the query, as in the other operations.
            Stream s = new MemoryStream(512000);
            XmlSerializer xs = new XmlSerializer(typeof(nfse_webiss_crpe.xsd.ConsultarNfseRpsEnvio));
            xs.Serialize(s, consulta);
            s.Seek(0, SeekOrigin.Begin);
            byte[] aRetorno = new byte[s.Length];
            s.Read(aRetorno, 0, (int)s.Length);
            string xmlEnvio = Encoding.UTF8.GetString(aRetorno);
            // Namespace rewrite for the query-by-RPS schema.
            xmlEnvio = xmlEnvio.Replace("xmlns=\"http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd\"", "");
            xmlEnvio = xmlEnvio.Replace("xmlns=\"http://www.issnetonline.com.br/webserviceabrasf/vsd/servico_consultar_nfse_rps_envio.xsd\"", "xmlns=\"http://www.abrasf.org.br/nfse\"");
            Log.WriteLine("ENVIO convertido\r\n" + xmlEnvio);

            // Parse check only; xmlEnvio is sent as serialized.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlEnvio);
            

            NfseServices nfse = new NfseServices();

            nfse.Url = url;

            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            if (url.StartsWith("https"))
            {
                nfse.ClientCertificates.Add(certificado);
            }

            int timeout = 0;
            int.TryParse(Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item, "Timeout").Trim(), out timeout);

            if (timeout > 0)
            {
                Log.WriteLine("Timeout original: " + nfse.Timeout + "; alterado para: " + timeout);
                nfse.Timeout = timeout;
            }

            // Outside the try, so transport failures propagate to the caller.
            string resp = nfse.ConsultarNfsePorRps(CABECALHO, xmlEnvio);

            Log.WriteLine("RESPOSTA\r\n" + resp);

            try
            {
                XmlDocument outdoc = new XmlDocument();
                outdoc.XmlResolver = null;
                outdoc.LoadXml(resp);
                // A CompNfse element means the note exists. The rebuilt CompNfse goes straight
                // under the root without a ListaNfse wrapper.
                XmlNodeList nl = outdoc.GetElementsByTagName("CompNfse", "*");
                if (nl != null && nl.Count > 0)
                {
                    resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                                "<ConsultarNfseRpsResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                                MontaCompNfse(resp, envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item) +
                                "</ConsultarNfseRpsResposta>";
                }
                else
                {
                    nl = outdoc.GetElementsByTagName("MensagemRetorno", "*");
                    resp = "";
                    foreach (XmlNode n in nl)
                    {
                        // Unlike the lot methods, each child is null-checked, so a message with
                        // one or two children yields empty fields instead of an exception.
                        string cod = n.ChildNodes.Item(0) != null ? System.Security.SecurityElement.Escape(n.ChildNodes.Item(0).InnerText) : "";
                        string msg = n.ChildNodes.Item(1) != null ? System.Security.SecurityElement.Escape(n.ChildNodes.Item(1).InnerText) : "";
                        string corr = n.ChildNodes.Item(2) != null ? System.Security.SecurityElement.Escape(n.ChildNodes.Item(2).InnerText) : "";

                        resp += "<MensagemRetorno><Codigo>" + cod + "</Codigo>" +
                            "<Mensagem>" + msg + "</Mensagem>" +
                            "<Correcao>" + corr + "</Correcao></MensagemRetorno>";
                    }
                    // This shape carries no XML declaration and declares only the default
                    // namespace.
                    resposta = "<ConsultarNfseRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno>" + resp + "</ListaMensagemRetorno></ConsultarNfseRpsResposta>";
                }
            }
            catch (System.Exception ex)
            {
                // Exception text goes into Correcao; the exception is logged first.
                Log.WriteLine("Nota com erro 2: catch: " + ex.Message);
                resposta = "<ConsultarNfseRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno>" +
                    "<MensagemRetorno>" +
                    "<Codigo>E99</Codigo><Mensagem>Erro de exceção no plugin_ginfes</Mensagem>" +
                    "<Correcao>" + ex.Message + "</Correcao>" +
                    "</MensagemRetorno>" +
                    "</ListaMensagemRetorno>" +
                    "</ConsultarNfseRpsResposta>";
            }
        }

        /// <summary>
        /// Consulta uma nota fiscal por sua faixa de número
        /// </summary>
        /// <param name="envio">Estrutura do ConsultarNfseFaixaEnvio original</param>
        /// <param name="url">URL do web service</param>
        /// <param name="certificado">Certificado digital</param>
        /// <param name="resposta">Xml de resposta</param>
        public void BeltaroConsultarNfse(BeltaroConsultarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            // Queries notes by number range. Only the initial number of the range reaches the
            // request (see ConverteConsultarNfseEnvio). Success is detected by a ListaNfse
            // element, and message replies are normalized so that each entry has a non-empty
            // Mensagem.
            Log.WriteLine("plugin_webiss BeltaroConsultarNfse " + VERSAO);

            //converte o xml original em um para envio ao webiss
            nfse_webiss_cnfe.xsd.ConsultarNfseEnvio consulta = ConverteConsultarNfseEnvio(envio.ConsultarNfseFaixaEnvio);

            // Serialize, rewind and decode the range query.
            Stream s = new MemoryStream(512000);
            XmlSerializer xs = new XmlSerializer(typeof(nfse_webiss_cnfe.xsd.ConsultarNfseEnvio));
            xs.Serialize(s, consulta);
            s.Seek(0, SeekOrigin.Begin);
            byte[] aRetorno = new byte[s.Length];
            s.Read(aRetorno, 0, (int)s.Length);
            string xmlEnvio = Encoding.UTF8.GetString(aRetorno);
            // Namespace rewrite for the query schema.
            xmlEnvio = xmlEnvio.Replace("xmlns=\"http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd\"", "");
            xmlEnvio = xmlEnvio.Replace("xmlns=\"http://www.issnetonline.com.br/webserviceabrasf/vsd/servico_consultar_nfse_envio.xsd\"", "xmlns=\"http://www.abrasf.org.br/nfse\"");
            Log.WriteLine("ENVIO convertido\r\n" + xmlEnvio);

            // Parse check only; the payload is xmlEnvio as serialized.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlEnvio);


            NfseServices nfse = new NfseServices();

            nfse.Url = url;

            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            if (url.StartsWith("https"))
            {
                nfse.ClientCertificates.Add(certificado);
            }

            int timeout = 0;
            int.TryParse(Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item, "Timeout").Trim(), out timeout);

            if (timeout > 0)
            {
                Log.WriteLine("Timeout original: " + nfse.Timeout + "; alterado para: " + timeout);
                nfse.Timeout = timeout;
            }

            // Outside the try, so transport failures propagate to the caller.
            string resp = nfse.ConsultarNfse(CABECALHO, xmlEnvio);

            Log.WriteLine("RESPOSTA\r\n" + resp);

            try
            {
                XmlDocument outdoc = new XmlDocument();
                outdoc.XmlResolver = null;
                outdoc.LoadXml(resp);
                // One ListaNfse in the reply is answered with a single CompNfse built by
                // MontaCompNfse.
                XmlNodeList nl = outdoc.GetElementsByTagName("ListaNfse", "*");
                if (nl != null && nl.Count > 0)
                {
                    resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ConsultarNfseFaixaResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaNfse>" +
                        MontaCompNfse(resp, envio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item) +
                        "</ListaNfse></ConsultarNfseFaixaResposta>";
                }
                else
                {
                    nl = outdoc.GetElementsByTagName("MensagemRetorno", "*");
                    resp = "";
                    foreach (XmlNode n in nl)
                    {
                        // Missing children become empty strings, so the fallback rules below can
                        // apply.
                        string cod = n.ChildNodes.Item(0) != null ? System.Security.SecurityElement.Escape(n.ChildNodes.Item(0).InnerText) : "";
                        string msg = n.ChildNodes.Item(1) != null ? System.Security.SecurityElement.Escape(n.ChildNodes.Item(1).InnerText) : "";
                        string corr = n.ChildNodes.Item(2) != null ? System.Security.SecurityElement.Escape(n.ChildNodes.Item(2).InnerText) : "";

                        // When a message has no Mensagem text, its code text moves into Mensagem
                        // and the code becomes E99. A MensagemRetorno holding only "Nota não
                        // encontrada" therefore becomes Codigo E99, Mensagem "Nota não
                        // encontrada". Correcao is emitted only when it has text.
                        resp += "<MensagemRetorno>" +
                             "<Codigo>" + (msg.Trim() != "" ? cod : "E99") + "</Codigo>" +
                             "<Mensagem>" + (msg.Trim() != "" ? msg : cod) + "</Mensagem>" +
                             (corr.Trim() != "" ? "<Correcao>" + corr + "</Correcao>" : "") +
                             "</MensagemRetorno>";
                    }
                    // Messages are wrapped in ListaMensagemRetorno under the range-query response
                    // root.
                    resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ConsultarNfseFaixaResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno>" + resp + "</ListaMensagemRetorno></ConsultarNfseFaixaResposta>";
                }
            }
            catch (System.Exception ex)
            {
                // Reply-handling failures become E99 with the exception text in Correcao.
                Log.WriteLine("Nota com erro 2: catch: " + ex.Message);
                resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                    "<ConsultarNfseFaixaResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno>" +
                    "<MensagemRetorno>" +
                    "<Codigo>E99</Codigo>" +
                    "<Mensagem>Erro de exceção no plugin_ginfes</Mensagem>" +
                    "<Correcao>" + ex.Message + "</Correcao>" +
                    "</MensagemRetorno>" +
                    "</ListaMensagemRetorno>" +
                    "</ConsultarNfseFaixaResposta>";
            }
        }

        /// <summary>
        /// Cancela uma nota
        /// </summary>
        /// <param name="envio">Estrutura do CancelarNfseEnvio original</param>
        /// <param name="url">URL do web service</param>
        /// <param name="certificado">Certificado digital</param>
        /// <param name="resposta">Xml de resposta</param>
        public void BeltaroCancelarNfse(BeltaroCancelarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            // Cancels a note. The request is converted (with the number rewrite for one
            // municipality), serialized, freed of empty namespace declarations and sent. The reply
            // is then handed to ConverteCancelarNfseRespostaOrig, which rebuilds the confirmation
            // from the request data.
            Log.WriteLine("plugin_webiss BeltaroCancelarNfse " + VERSAO);

            //converte o xml original em um para envio ao webiss
            nfse_webiss_cane.xsd.CancelarNfseEnvio cancelar = ConverteCancelarNfseEnvio(envio.CancelarNfseEnvio);

            // Serialize, rewind and decode the cancellation request.
            Stream s = new MemoryStream(512000);
            XmlSerializer xs = new XmlSerializer(typeof(nfse_webiss_cane.xsd.CancelarNfseEnvio));
            xs.Serialize(s, cancelar);
            s.Seek(0, SeekOrigin.Begin);
            byte[] aRetorno = new byte[s.Length];
            s.Read(aRetorno, 0, (int)s.Length);
            string xmlEnvio = Encoding.UTF8.GetString(aRetorno);
            // Namespace rewrite for the cancellation schema.
            xmlEnvio = xmlEnvio.Replace("xmlns=\"http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd\"", "");
            xmlEnvio = xmlEnvio.Replace("xmlns=\"http://www.issnetonline.com.br/webserviceabrasf/vsd/servico_cancelar_nfse_envio.xsd\"", "xmlns=\"http://www.abrasf.org.br/nfse\"");
            // Also strips empty default-namespace declarations. The serializer writes these to put
            // unqualified elements in no namespace, and removing them lets those elements inherit
            // the target namespace from their parent.
            xmlEnvio = xmlEnvio.Replace(" xmlns=\"\"", "");
            Log.WriteLine("ENVIO convertido\r\n" + xmlEnvio);

            // Parse check only: the logged and sent payload is xmlEnvio as built above.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlEnvio);
            Log.WriteLine("ENVIO assinado\r\n" + xmlEnvio);

            NfseServices nfse = new NfseServices();

            nfse.Url = url;

            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            if (url.StartsWith("https"))
            {
                nfse.ClientCertificates.Add(certificado);
            }

            int timeout = 0;
            // The timeout key is the CPF/CNPJ of the note being cancelled.
            int.TryParse(Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item, "Timeout").Trim(), out timeout);

            if (timeout > 0)
            {
                Log.WriteLine("Timeout original: " + nfse.Timeout + "; alterado para: " + timeout);
                nfse.Timeout = timeout;
            }

            // Outside any try, so transport failures propagate to the caller.
            string resp = nfse.CancelarNfse(CABECALHO, xmlEnvio);

            Log.WriteLine("RESPOSTA\r\n" + resp);

            // Conversion has its own catch, so a malformed reply becomes an E99 response instead
            // of an exception.
            resposta = ConverteCancelarNfseRespostaOrig(resp, envio);

            Log.WriteLine("RESPOSTA convertida\r\n" + resposta);
        }
        #region utilitarios para serialização

        /// <summary>
        /// Sends a situation query for the lot described by a lot-query structure and returns the
        /// raw reply text unparsed. Callers search it for &lt;Situacao&gt;. CpfCnpj.Item goes into
        /// the Cnpj field whichever choice it holds.
        /// </summary>
        private string ConsultarSituacaoLoteRps(BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado)
        {
            // Built fresh from the lot-query fields: provider CNPJ, municipal registration and
            // protocol.
            nfse_webiss_csle.xsd.ConsultarSituacaoLoteRpsEnvio consulta = new nfse_webiss_csle.xsd.ConsultarSituacaoLoteRpsEnvio();
            consulta.Prestador = new nfse_webiss_csle.xsd.tcIdentificacaoPrestador();
            consulta.Prestador.Cnpj = envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item;
            consulta.Prestador.InscricaoMunicipal = envio.ConsultarLoteRpsEnvio.Prestador.InscricaoMunicipal;
            consulta.Protocolo = envio.ConsultarLoteRpsEnvio.Protocolo;

            // Serialize, rewind and decode the situation query.
            System.IO.Stream s = new System.IO.MemoryStream(512000);
            System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(nfse_webiss_csle.xsd.ConsultarSituacaoLoteRpsEnvio));
            xs.Serialize(s, consulta);
            s.Seek(0, System.IO.SeekOrigin.Begin);
            byte[] aRetorno = new byte[s.Length];
            s.Read(aRetorno, 0, (int)s.Length);
            string xmlEnvio = Encoding.UTF8.GetString(aRetorno);
            // Namespace rewrite for the situation-query schema.
            xmlEnvio = xmlEnvio.Replace("xmlns=\"http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd\"", "");
            xmlEnvio = xmlEnvio.Replace("xmlns=\"http://www.issnetonline.com.br/webserviceabrasf/vsd/servico_consultar_situacao_lote_rps_envio.xsd\"", "xmlns=\"http://www.abrasf.org.br/nfse\"");
            Log.WriteLine("ENVIO CONSULTA SITUACAO\r\n" + xmlEnvio);

            // No parse check here; the string goes out as serialized and rewritten.
            NfseServices nfse = new NfseServices();

            nfse.Url = url;

            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            if (url.StartsWith("https"))
            {
                nfse.ClientCertificates.Add(certificado);
            }

            // Same per-CNPJ timeout lookup as the other operations, keyed by the provider's
            // CPF/CNPJ text.
            int timeout = 0;
            int.TryParse(Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item, "Timeout").Trim(), out timeout);

            if (timeout > 0)
            {
                Log.WriteLine("Timeout original: " + nfse.Timeout + "; alterado para: " + timeout);
                nfse.Timeout = timeout;
            }

            // Outside any try, so failures propagate to BeltaroEnviarLoteRpsSincrono or
            // BeltaroConsultarLoteRps.
            string resp = nfse.ConsultarSituacaoLoteRps(CABECALHO, xmlEnvio);

            Log.WriteLine("RESPOSTA CONSULTA SITUACAO\r\n" + resp);

            // Raw service text: a caller that gets no <Situacao> in it passes this text on
            // unchanged.
            return resp;
        }

        /// <summary>
        /// Maps one lot of integrator RPS to the service's lot format, RPS by RPS. Along the way it
        /// recomputes NaturezaOperacao from the municipalities, rounds money to two decimals,
        /// derives the calculation base and the net value, moves withheld ISS into ValorIssRetido
        /// and drops identification of foreign takers. envio supplies the provider's address
        /// municipality used in several decisions.
        /// </summary>
        private nfse_webiss_elre.xsd.EnviarLoteRpsEnvio ConverteEnviarLoteRpsEnvio(EnviarLoteRpsEnvio orig, BeltaroEnviarLoteRpsEnvio envio)
        {
            nfse_webiss_elre.xsd.EnviarLoteRpsEnvio dest = new nfse_webiss_elre.xsd.EnviarLoteRpsEnvio();

            dest.LoteRps = new nfse_webiss_elre.xsd.tcLoteRps();
            dest.LoteRps.Id = orig.LoteRps.Id;
            dest.LoteRps.NumeroLote = orig.LoteRps.NumeroLote;
            // The CPF/CNPJ text goes into a Cnpj field whatever its element choice was.
            dest.LoteRps.Cnpj = orig.LoteRps.CpfCnpj.Item;
            dest.LoteRps.InscricaoMunicipal = orig.LoteRps.InscricaoMunicipal;
            dest.LoteRps.QuantidadeRps = orig.LoteRps.QuantidadeRps;
            // The array is sized by QuantidadeRps, not by the length of ListaRps. A count larger
            // than the list makes the loop index past the end and throw, and a smaller count
            // leaves the extra RPS out of the lot.
            dest.LoteRps.ListaRps = new nfse_webiss_elre.xsd.tcRps[dest.LoteRps.QuantidadeRps];
            for (int i = 0; i < dest.LoteRps.QuantidadeRps; i++)
            {
                dest.LoteRps.ListaRps[i] = new nfse_webiss_elre.xsd.tcRps();
                dest.LoteRps.ListaRps[i].InfRps = new nfse_webiss_elre.xsd.tcInfRps();

                nfse_webiss_elre.xsd.tcInfRps infDest = dest.LoteRps.ListaRps[i].InfRps;
                // The source nests the RPS identification inside InfDeclaracaoPrestacaoServico;
                // the target keeps it flat in InfRps.
                tcInfRps infOrig = orig.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps;
                tcInfDeclaracaoPrestacaoServico infRps = orig.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico;

                infDest.Servico = new nfse_webiss_elre.xsd.tcDadosServico();
                nfse_webiss_elre.xsd.tcDadosServico servicoDest = infDest.Servico;
                tcDadosServico servicoOrig = infRps.Servico;

                infDest.Id = infOrig.Id;
                infDest.IdentificacaoRps = new nfse_webiss_elre.xsd.tcIdentificacaoRps();
                infDest.IdentificacaoRps.Numero = infOrig.IdentificacaoRps.Numero;
                infDest.IdentificacaoRps.Serie = infOrig.IdentificacaoRps.Serie;
                infDest.IdentificacaoRps.Tipo = infOrig.IdentificacaoRps.Tipo;
                infDest.DataEmissao = infOrig.DataEmissao;

                // Maps ExigibilidadeISS to NaturezaOperacao: 1 and 4 become 1, 2 stays 2, 3 stays
                // 3, and 5, 6 and 7 become 4, 5 and 6. Other values leave NaturezaOperacao
                // unassigned. The result is overwritten just below in most cases.
                switch (servicoOrig.ExigibilidadeISS) {
                    case 1: infDest.NaturezaOperacao = 1; break;
                    case 4: infDest.NaturezaOperacao = 1; break;
                    case 2: infDest.NaturezaOperacao = 2; break;
                    case 3: infDest.NaturezaOperacao = 3; break;
                    case 5: infDest.NaturezaOperacao = 4; break;
                    case 6: infDest.NaturezaOperacao = 5; break;
                    case 7: infDest.NaturezaOperacao = 6; break;
                }
                    
                infDest.RegimeEspecialTributacaoSpecified = infRps.RegimeEspecialTributacaoSpecified;
                infDest.RegimeEspecialTributacao = infRps.RegimeEspecialTributacao;
                infDest.OptanteSimplesNacional = infRps.OptanteSimplesNacional;

                // For Simples Nacional optants (value 1), NaturezaOperacao becomes 1 when the
                // provider's municipality equals the service municipality and 2 otherwise. For
                // other providers the same rule applies unless the mapping gave 3.
                // ExigibilidadeISS 5, for example, maps to 4 and then becomes 1 or 2, so 3 for
                // non-optants is the only mapped value that survives.
                if (infDest.OptanteSimplesNacional == 1)
                {
                    if (envio.ComplementoLote.DadosPrestador.Endereco.CodigoMunicipio == infRps.Servico.CodigoMunicipio) infDest.NaturezaOperacao = 1; else infDest.NaturezaOperacao = 2;  
                }
                else
                {
                    if (infDest.NaturezaOperacao != 3)
                    {
                        if (envio.ComplementoLote.DadosPrestador.Endereco.CodigoMunicipio == infRps.Servico.CodigoMunicipio) infDest.NaturezaOperacao = 1; else infDest.NaturezaOperacao = 2;
                    }
                }

                // The source's incentive flag feeds the target's cultural-incentive field
                // unchanged.
                infDest.IncentivadorCultural = infRps.IncentivoFiscal;
                infDest.Status = infOrig.Status;

                // The replaced RPS is copied only when present; otherwise the target element stays
                // null and is not serialized.
                if (infOrig.RpsSubstituido != null)
                {
                    infDest.RpsSubstituido = new nfse_webiss_elre.xsd.tcIdentificacaoRps();
                    infDest.RpsSubstituido.Numero = infOrig.RpsSubstituido.Numero;
                    infDest.RpsSubstituido.Serie = infOrig.RpsSubstituido.Serie;
                    infDest.RpsSubstituido.Tipo = infOrig.RpsSubstituido.Tipo;
                }

                // In the value fields below, each amount is rounded by formatting with "n2" and
                // parsing back. Each Specified flag is set to true even when the source flag was
                // false, so zero amounts are sent explicitly.
                servicoDest.Valores = new nfse_webiss_elre.xsd.tcValores();
                nfse_webiss_elre.xsd.tcValores destValores = servicoDest.Valores;
                tcValoresDeclaracaoServico origValores = servicoOrig.Valores;

                // arredondamento
                destValores.ValorServicos = System.Convert.ToDecimal(origValores.ValorServicos.ToString("n2"));

                // "n2" rounds to two places and adds group separators in the current culture, and
                // Convert.ToDecimal parses them back in the same culture. 1234.567 becomes
                // 1234.57, and decimal formatting rounds a midpoint such as 0.125 up to 0.13.
                destValores.ValorDeducoes = System.Convert.ToDecimal(origValores.ValorDeducoes.ToString("n2"));
                destValores.ValorDeducoesSpecified = true;
                destValores.ValorPis = System.Convert.ToDecimal(origValores.ValorPis.ToString("n2"));
                destValores.ValorPisSpecified = true;
                destValores.ValorCofins = System.Convert.ToDecimal(origValores.ValorCofins.ToString("n2"));
                destValores.ValorCofinsSpecified = true;
                destValores.ValorInss = System.Convert.ToDecimal(origValores.ValorInss.ToString("n2"));
                destValores.ValorInssSpecified = true;
                destValores.ValorIr = System.Convert.ToDecimal(origValores.ValorIr.ToString("n2"));
                destValores.ValorIrSpecified = true;
                destValores.ValorCsll = System.Convert.ToDecimal(origValores.ValorCsll.ToString("n2"));
                destValores.ValorCsllSpecified = true;
                // IssRetido is copied here and decides below whether the ISS is reported as
                // withheld.
                servicoDest.Valores.IssRetido = servicoOrig.IssRetido;

                // For a Simples Nacional optant whose address municipality equals this fixed code,
                // a zero ValorIss is recomputed from the values, with Aliquota as a percentage.
                // Services 1000, deductions 100, no discounts and rate 2 give (1000 - 100 - 0 - 0)
                // × 2 / 100 = 18.00. All four deductions are subtracted whether or not they were
                // specified.
                if (infDest.OptanteSimplesNacional == 1 && envio.ComplementoLote.DadosPrestador.Endereco.CodigoMunicipio == 5103403 &&
                    infRps.Servico.Valores.ValorIss == 0)
                {
                    destValores.ValorIss = System.Convert.ToDecimal((((origValores.ValorServicos - origValores.ValorDeducoes - origValores.DescontoIncondicionado - origValores.DescontoCondicionado) * origValores.Aliquota) / 100).ToString("n2"));
                    destValores.ValorIssSpecified = true;
                }
                else
                {
                    // Otherwise ValorIss is the source value rounded, and it keeps the source's
                    // Specified flag until the IssRetido step overrides it.
                    destValores.ValorIss = System.Convert.ToDecimal(origValores.ValorIss.ToString("n2"));
                    destValores.ValorIssSpecified = origValores.ValorIssSpecified;
                }

                // Other withholdings are rounded and sent explicitly, like the other amounts.
                destValores.OutrasRetencoes = System.Convert.ToDecimal(origValores.OutrasRetencoes.ToString("n2"));
                destValores.OutrasRetencoesSpecified = true;
                // The base is services minus deductions and the unconditional discount, each only
                // when specified, then rounded. Services 1000, deductions 100 and discount 50 give
                // 850.00. The conditional discount does not reduce the base.
                destValores.BaseCalculoSpecified = true;
                destValores.BaseCalculo = origValores.ValorServicos;
                if (origValores.ValorDeducoesSpecified)
                {
                    destValores.BaseCalculo -= origValores.ValorDeducoes;
                }
                if (origValores.DescontoIncondicionadoSpecified)
                {
                    destValores.BaseCalculo -= origValores.DescontoIncondicionado;
                }
                destValores.BaseCalculo = System.Convert.ToDecimal(destValores.BaseCalculo.ToString("n2"));

                // The target takes the rate as a fraction while the source holds a percentage: 5
                // becomes 0.05. The ISS computation above uses the percentage form.
                destValores.Aliquota = origValores.Aliquota / 100;
                destValores.AliquotaSpecified = origValores.AliquotaSpecified;
                // With IssRetido 1, the ISS already computed moves to ValorIssRetido and ValorIss
                // is zeroed and marked unspecified, so it is not serialized. Any other value keeps
                // ISS as payable and sends a zero withheld amount.
                if (servicoOrig.IssRetido == 1)
                {
                    destValores.ValorIssRetidoSpecified = true;
                    destValores.ValorIssRetido = System.Convert.ToDecimal(destValores.ValorIss.ToString("n2"));
                    destValores.ValorIss = 0.00M;
                    destValores.ValorIssSpecified = false;
                }
                else
                {
                    destValores.ValorIssRetidoSpecified = false;
                    destValores.ValorIssRetido = 0.00M;
                    destValores.ValorIss = System.Convert.ToDecimal(destValores.ValorIss.ToString("n2"));
                    destValores.ValorIssSpecified = true;
                }
                // The net value starts from services minus withheld ISS and subtracts each
                // withholding and discount whose source Specified flag is set. Services 1000,
                // withheld ISS 50, PIS 6.50, COFINS 30 and unconditional discount 20 give 893.50.
                // Unrounded source amounts are used, and the sum is rounded once at the end.
                destValores.ValorLiquidoNfseSpecified = true;
                destValores.ValorLiquidoNfse = origValores.ValorServicos - destValores.ValorIssRetido;
                if (origValores.ValorPisSpecified)
                {
                    destValores.ValorLiquidoNfse -= origValores.ValorPis;
                }
                if (origValores.ValorCofinsSpecified)
                {
                    destValores.ValorLiquidoNfse -= origValores.ValorCofins;
                }
                if (origValores.ValorInssSpecified)
                {
                    destValores.ValorLiquidoNfse -= origValores.ValorInss;
                }
                if (origValores.ValorIrSpecified)
                {
                    destValores.ValorLiquidoNfse -= origValores.ValorIr;
                }
                if (origValores.ValorCsllSpecified)
                {
                    destValores.ValorLiquidoNfse -= origValores.ValorCsll;
                }
                if (origValores.OutrasRetencoesSpecified)
                {
                    destValores.ValorLiquidoNfse -= origValores.OutrasRetencoes;
                }
                if (origValores.DescontoIncondicionadoSpecified)
                {
                    destValores.ValorLiquidoNfse -= origValores.DescontoIncondicionado;
                }
                if (origValores.DescontoCondicionadoSpecified)
                {
                    destValores.ValorLiquidoNfse -= origValores.DescontoCondicionado;
                }

                destValores.ValorLiquidoNfse = System.Convert.ToDecimal(destValores.ValorLiquidoNfse.ToString("n2"));

                // Both discounts are sent rounded and flagged as specified, including zero values.
                destValores.DescontoCondicionado = System.Convert.ToDecimal(origValores.DescontoCondicionado.ToString("n2"));
                destValores.DescontoCondicionadoSpecified = true;

                destValores.DescontoIncondicionado = System.Convert.ToDecimal(origValores.DescontoIncondicionado.ToString("n2"));
                destValores.DescontoIncondicionadoSpecified = true;

                // Service classification fields are copied unchanged; the CNAE is serialized only
                // when the source flagged it.
                servicoDest.ItemListaServico = servicoOrig.ItemListaServico;
                servicoDest.CodigoCnaeSpecified = servicoOrig.CodigoCnaeSpecified;
                servicoDest.CodigoCnae = servicoOrig.CodigoCnae;

                servicoDest.CodigoTributacaoMunicipio = servicoOrig.CodigoTributacaoMunicipio;

                servicoDest.Discriminacao = servicoOrig.Discriminacao;
                servicoDest.CodigoMunicipio = servicoOrig.CodigoMunicipio;

                // The provider identity inside each RPS comes from the RPS itself, not from the
                // lot header; CPF/CNPJ text again goes into Cnpj.
                dest.LoteRps.ListaRps[i].InfRps.Prestador = new nfse_webiss_elre.xsd.tcIdentificacaoPrestador();
                dest.LoteRps.ListaRps[i].InfRps.Prestador.Cnpj = infRps.Prestador.CpfCnpj.Item;
                dest.LoteRps.ListaRps[i].InfRps.Prestador.InscricaoMunicipal = infRps.Prestador.InscricaoMunicipal;

                // Declared per RPS, so the foreign-taker flag resets for every RPS. It becomes "S"
                // when the taker's UF is "EX" in any letter case, and then the taker's CPF/CNPJ
                // and municipal registration are left out.
                string estrangeiro = "N";
                if (infRps.Tomador != null)
                {
                    infDest.Tomador = new nfse_webiss_elre.xsd.tcDadosTomador();
                    nfse_webiss_elre.xsd.tcDadosTomador tomDest = infDest.Tomador;
                    nfsetipos.tcDadosTomador tomOrig = infRps.Tomador;

                    if (infRps.Tomador.Endereco != null)
                    {
                        if (infRps.Tomador.Endereco.Uf != null && infRps.Tomador.Endereco.Uf.ToUpper().Equals("EX"))
                        {
                            estrangeiro = "S";
                        }
                    }

                    Log.WriteLine("Estrangeiro=> " + estrangeiro);

                    // se o tomador nao for estrangeiro
                    if (estrangeiro.Equals("N"))
                    {
                        // Taker identification is built only for domestic takers that have one.
                        if (tomOrig.IdentificacaoTomador != null)
                        {
                            tomDest.IdentificacaoTomador = new nfse_webiss_elre.xsd.tcIdentificacaoTomador();
                            if (tomOrig.IdentificacaoTomador.CpfCnpj != null)
                            {
                                tomDest.IdentificacaoTomador.CpfCnpj = new nfse_webiss_elre.xsd.tcCpfCnpj();
                                // The element choice carries over: Cnpj stays Cnpj and any other
                                // choice becomes Cpf.
                                tomDest.IdentificacaoTomador.CpfCnpj.ItemElementName = tomOrig.IdentificacaoTomador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj ? nfse_webiss_elre.xsd.ItemChoiceType.Cnpj : nfse_webiss_elre.xsd.ItemChoiceType.Cpf;
                                tomDest.IdentificacaoTomador.CpfCnpj.Item = tomOrig.IdentificacaoTomador.CpfCnpj.Item;
                            }
                            // The taker's municipal registration is sent only when the taker has
                            // an address in the same municipality as the provider.
                            if (tomOrig.Endereco != null && envio.ComplementoLote.DadosPrestador.Endereco.CodigoMunicipio == tomOrig.Endereco.CodigoMunicipio)
                                tomDest.IdentificacaoTomador.InscricaoMunicipal = tomOrig.IdentificacaoTomador.InscricaoMunicipal;
                        }
                    }

                    // The corporate name is copied for foreign and domestic takers alike.
                    tomDest.RazaoSocial = tomOrig.RazaoSocial;

                    // Address strings are copied when present. The municipality code keeps the
                    // source's Specified flag, so an unflagged code is not serialized.
                    if (tomOrig.Endereco != null)
                    {
                        tomDest.Endereco = new nfse_webiss_elre.xsd.tcEndereco();

                        if (tomOrig.Endereco.Endereco != null)
                        {
                            tomDest.Endereco.Endereco = tomOrig.Endereco.Endereco;
                        }

                        if (tomOrig.Endereco.Numero != null)
                        {
                            tomDest.Endereco.Numero = tomOrig.Endereco.Numero;
                        }

                        if (tomOrig.Endereco.Complemento != null)
                        {
                            tomDest.Endereco.Complemento = tomOrig.Endereco.Complemento;
                        }

                        if (tomOrig.Endereco.Bairro != null)
                        {
                            tomDest.Endereco.Bairro = tomOrig.Endereco.Bairro;
                        }

                        tomDest.Endereco.CodigoMunicipioSpecified = tomOrig.Endereco.CodigoMunicipioSpecified;
                        tomDest.Endereco.CodigoMunicipio = tomOrig.Endereco.CodigoMunicipio;

                        if (tomOrig.Endereco.Uf != null)
                        {
                            tomDest.Endereco.Uf = tomOrig.Endereco.Uf;
                        }

                        // A present CEP marks the target field as specified and is parsed with
                        // int.Parse. Digits only are accepted: "01310100" becomes 1310100, losing
                        // the leading zero, while a CEP with a hyphen throws FormatException,
                        // which escapes the lot send.
                        if (tomOrig.Endereco.Cep != null)
                        {
                            tomDest.Endereco.CepSpecified = true;
                        }

                        if (tomOrig.Endereco.Cep != null)
                        {
                            tomDest.Endereco.Cep = int.Parse(tomOrig.Endereco.Cep);
                        }
                    }

                    // Phone and e-mail are copied when a contact block exists.
                    if (tomOrig.Contato != null)
                    {
                        tomDest.Contato = new nfse_webiss_elre.xsd.tcContato();

                        tomDest.Contato.Telefone = tomOrig.Contato.Telefone;

                        tomDest.Contato.Email = tomOrig.Contato.Email;
                    }

                    // The intermediary is cleared only inside the taker branch; an RPS without a
                    // taker leaves the element at its default.
                    dest.LoteRps.ListaRps[i].InfRps.IntermediarioServico = null;
                }
            }

            // The lot is returned unserialized; the caller serializes it and rewrites the
            // namespaces.
            return dest;
        }

        /// <summary>
        /// Maps a deserialized send reply into the integrator's choice structure item by item,
        /// keeping element order. As a side effect, the protocol text is stored in the protocolo
        /// field.
        /// </summary>
        private EnviarLoteRpsResposta ConverteEnviarLoteRpsResposta(nfse_webiss_elrr.xsd.EnviarLoteRpsResposta orig)
        {
            EnviarLoteRpsResposta dest = new EnviarLoteRpsResposta();
            // Items and ItemsElementName are parallel arrays: entry i of the second names the kind
            // of entry i of the first.
            dest.Items = new object[orig.Items.Length];
            dest.ItemsElementName = new ItemsChoiceType3[orig.Items.Length];
            for (int i = 0; i < orig.Items.Length; i++)
            {
                if (orig.ItemsElementName[i] == nfse_webiss_elrr.xsd.ItemsChoiceType.NumeroLote)
                {
                    dest.ItemsElementName[i] = ItemsChoiceType3.NumeroLote;
                    dest.Items[i] = orig.Items[i];
                }
                else if (orig.ItemsElementName[i] == nfse_webiss_elrr.xsd.ItemsChoiceType.DataRecebimento)
                {
                    dest.ItemsElementName[i] = ItemsChoiceType3.DataRecebimento;
                    dest.Items[i] = orig.Items[i];
                }
                else if (orig.ItemsElementName[i] == nfse_webiss_elrr.xsd.ItemsChoiceType.Protocolo)
                {
                    dest.ItemsElementName[i] = ItemsChoiceType3.Protocolo;
                    dest.Items[i] = orig.Items[i];
                    // ToString on the item is what ends up in the field.
                    protocolo = orig.Items[i].ToString();
                }
                else
                {
                    // Any item that is not NumeroLote, DataRecebimento or Protocolo is cast to the
                    // message-list type; an item of another type throws InvalidCastException.
                    dest.ItemsElementName[i] = ItemsChoiceType3.ListaMensagemRetorno;
                    dest.Items[i] = new ListaMensagemRetorno();
                    ConverteListaMensagemRetornoEnvio((nfse_webiss_elrr.xsd.EnviarLoteRpsRespostaListaMensagemRetorno)orig.Items[i], (ListaMensagemRetorno)dest.Items[i]);
                }
            }

            return dest;
        }

        /// <summary>
        /// Copies provider identity and protocol into the service's lot-query class; CPF/CNPJ text
        /// goes into Cnpj.
        /// </summary>
        public nfse_webiss_clre.xsd.ConsultarLoteRpsEnvio ConverteConsultarLoteRpsEnvio(ConsultarLoteRpsEnvio orig)
        {
            nfse_webiss_clre.xsd.ConsultarLoteRpsEnvio dest = new nfse_webiss_clre.xsd.ConsultarLoteRpsEnvio();
            dest.Prestador = new nfse_webiss_clre.xsd.tcIdentificacaoPrestador();

            dest.Prestador.Cnpj = orig.Prestador.CpfCnpj.Item;
            dest.Prestador.InscricaoMunicipal = orig.Prestador.InscricaoMunicipal;
            dest.Protocolo = orig.Protocolo;

            return dest;
        }

        /// <summary>
        /// Turns a deserialized lot-query reply into the integrator's type. A message list gives
        /// situation 3, or 2 from ConverteListaMensagemRetornoClrr. A note list gives situation 4
        /// with only its first CompNfse converted. Matching uses exact runtime types, so an item of
        /// any other type leaves dest.Item null.
        /// </summary>
        public ConsultarLoteRpsResposta ConverteConsultarLoteRpsResposta(nfse_webiss_clrr.xsd.ConsultarLoteRpsResposta orig, string xmlResp)
        {
            ConsultarLoteRpsResposta dest = new ConsultarLoteRpsResposta();
                    
            if (orig.Item.GetType() == typeof(nfse_webiss_clrr.xsd.ConsultarLoteRpsRespostaListaMensagemRetorno))
            {
                dest.Item = new ListaMensagemRetorno();
                // Initialized only because the out argument needs a variable; the callee assigns
                // it before returning.
                sbyte Situacao = 3;
                ConverteListaMensagemRetornoClrr((nfse_webiss_clrr.xsd.ConsultarLoteRpsRespostaListaMensagemRetorno)orig.Item, (ListaMensagemRetorno)dest.Item, xmlResp, out Situacao);
                dest.Situacao = Situacao;
            }

            if (orig.Item.GetType() == typeof(nfse_webiss_clrr.xsd.ConsultarLoteRpsRespostaListaNfse))
            {
                dest.Situacao = 4;

                dest.Item = new ConsultarLoteRpsRespostaListaNfse();
                // A one-element array: notes after the first in the reply are not converted.
                tcCompNfse[] compNfse = new tcCompNfse[1];
                compNfse[0] = new tcCompNfse();
                nfse_webiss_clrr.xsd.ConsultarLoteRpsRespostaListaNfse origRespLista = (nfse_webiss_clrr.xsd.ConsultarLoteRpsRespostaListaNfse)orig.Item;
                compNfse[0].Nfse = new tcNfse();
                // The version attribute of the rebuilt note is fixed at "2.00".
                compNfse[0].Nfse.versao = "2.00";
                compNfse[0].Nfse.InfNfse = new tcInfNfse();
                nfse_webiss_clrr.xsd.tcInfNfse infNfseOrig = origRespLista.CompNfse[0].Nfse.InfNfse;
                tcInfNfse infNfseDest = compNfse[0].Nfse.InfNfse;
                ConverteNfse(infNfseOrig, infNfseDest);
                ((ConsultarLoteRpsRespostaListaNfse)dest.Item).CompNfse = compNfse;
            }

            return dest;
        }

        /// <summary>
        /// Copies provider identity and RPS number, series and type into the service's query-by-RPS
        /// class.
        /// </summary>
        public nfse_webiss_crpe.xsd.ConsultarNfseRpsEnvio ConverteConsultarNfseRpsEnvio(ConsultarNfseRpsEnvio orig)
        {
            nfse_webiss_crpe.xsd.ConsultarNfseRpsEnvio dest = new nfse_webiss_crpe.xsd.ConsultarNfseRpsEnvio();
            dest.Prestador = new nfse_webiss_crpe.xsd.tcIdentificacaoPrestador();

            dest.Prestador.Cnpj = orig.Prestador.CpfCnpj.Item;
            dest.Prestador.InscricaoMunicipal = orig.Prestador.InscricaoMunicipal;

            dest.IdentificacaoRps = new nfse_webiss_crpe.xsd.tcIdentificacaoRps();
            dest.IdentificacaoRps.Numero = orig.IdentificacaoRps.Numero;
            dest.IdentificacaoRps.Serie = orig.IdentificacaoRps.Serie;
            dest.IdentificacaoRps.Tipo = orig.IdentificacaoRps.Tipo;
            return dest;
        }

        /// <summary>
        /// Converts a query-by-RPS reply: a message list into ListaMensagemRetorno, or the single
        /// CompNfse into the integrator's CompNfse. An item of neither exact type leaves dest.Item
        /// null.
        /// </summary>
        public ConsultarNfseRpsResposta ConverteConsultarNfseRpsResposta(nfse_webiss_crpr.xsd.ConsultarNfseRpsResposta orig)
        {
            ConsultarNfseRpsResposta dest = new ConsultarNfseRpsResposta();

            if (orig.Item.GetType() == typeof(nfse_webiss_crpr.xsd.ConsultarNfseRpsRespostaListaMensagemRetorno))
            {
                dest.Item = new ListaMensagemRetorno();
                ConverteListaMensagemRetornoCrpr((nfse_webiss_crpr.xsd.ConsultarNfseRpsRespostaListaMensagemRetorno)orig.Item, (ListaMensagemRetorno)dest.Item);
            }

            if (orig.Item.GetType() == typeof(nfse_webiss_crpr.xsd.tcCompNfse))
            {
                tcCompNfse compNfse = new tcCompNfse();
                compNfse.Nfse = new tcNfse();
                compNfse.Nfse.InfNfse = new tcInfNfse();
                nfse_webiss_crpr.xsd.tcInfNfse infNfseOrig = ((nfse_webiss_crpr.xsd.tcCompNfse)orig.Item).Nfse.InfNfse;
                tcInfNfse infNfseDest = compNfse.Nfse.InfNfse;
                ConverteNfseCrpr(infNfseOrig, infNfseDest);
                dest.Item = compNfse;
            }

            return dest;
        }

        /// <summary>
        /// Builds the service's note query from a range request. Only NumeroNfseInicial is used, so
        /// the service is asked for one number. For the municipality in ESTANCIA the number is
        /// reshaped first.
        /// </summary>
        public nfse_webiss_cnfe.xsd.ConsultarNfseEnvio ConverteConsultarNfseEnvio(ConsultarNfseFaixaEnvio orig)
        {
            nfse_webiss_cnfe.xsd.ConsultarNfseEnvio dest = new nfse_webiss_cnfe.xsd.ConsultarNfseEnvio();
            dest.Prestador = new nfse_webiss_cnfe.xsd.tcIdentificacaoPrestador();

            dest.Prestador.Cnpj = orig.Prestador.CpfCnpj.Item;
            dest.Prestador.InscricaoMunicipal = orig.Prestador.InscricaoMunicipal;

            dest.NumeroNfse = orig.Faixa.NumeroNfseInicial;

            //tratamento para Estancia Balneária
            string chave = Funcoes.FunGenericas.BuscaChaveConfigurador(dest.Prestador.Cnpj);
            // The configurator key for the provider's CNPJ must parse as an integer equal to
            // ESTANCIA for the rewrite to apply. An empty or non-numeric key skips it.
            int codMun = 0;
            if (chave != "" && int.TryParse(chave, out codMun))
            {
                Log.WriteLine("CodMunicipio ChaveConfigurador: " + codMun);
                if (codMun == ESTANCIA)
                {
                    // Numbers of 12 or more characters keep their first four characters; if the
                    // rest starts with "0000", those four zeros become "0100". "123400000123"
                    // becomes "1234" + "0100" + "0123" = "123401000123". Numbers of 11 characters
                    // or fewer pass unchanged.
                    string num = dest.NumeroNfse;

                    if (num.Length > 11)
                    {
                        string s = num.Substring(0, 4);
                        num = num.Substring(4);
                        if (num.StartsWith("0000")) num = "0100" + num.Substring(4);
                        num = s+num;
                    }

                    dest.NumeroNfse = num;
                }
            }

            return dest;
        }

        /// <summary>
        /// Converts a range-query reply the same way as the lot-query reply: messages into
        /// ListaMensagemRetorno, or the first CompNfse into a one-element ListaNfse. An item of
        /// neither exact type leaves dest.Item null.
        /// </summary>
        public nfsetipos.ConsultarNfseFaixaResposta ConverteConsultarNfseResposta(nfse_webiss_cnfr.xsd.ConsultarNfseResposta orig)
        {
            ConsultarNfseFaixaResposta dest = new ConsultarNfseFaixaResposta();

            if (orig.Item.GetType() == typeof(nfse_webiss_cnfr.xsd.ConsultarNfseRespostaListaMensagemRetorno))
            {
                dest.Item = new ListaMensagemRetorno();
                ConverteListaMensagemRetornoCnfr((nfse_webiss_cnfr.xsd.ConsultarNfseRespostaListaMensagemRetorno)orig.Item, (ListaMensagemRetorno)dest.Item);
            }

            if (orig.Item.GetType() == typeof(nfse_webiss_cnfr.xsd.ConsultarNfseRespostaListaNfse))
            {
                dest.Item = new ConsultarNfseFaixaRespostaListaNfse();
                tcCompNfse[] compNfse = new tcCompNfse[1];
                compNfse[0] = new tcCompNfse();
                nfse_webiss_cnfr.xsd.ConsultarNfseRespostaListaNfse origRespLista = (nfse_webiss_cnfr.xsd.ConsultarNfseRespostaListaNfse)orig.Item;
                compNfse[0].Nfse = new tcNfse();
                compNfse[0].Nfse.versao = "2.00";
                compNfse[0].Nfse.InfNfse = new tcInfNfse();
                nfse_webiss_cnfr.xsd.tcInfNfse infNfseOrig = origRespLista.CompNfse[0].Nfse.InfNfse;
                tcInfNfse infNfseDest = compNfse[0].Nfse.InfNfse;
                ConverteNfseCnfr(infNfseOrig, infNfseDest);
                ((ConsultarNfseFaixaRespostaListaNfse)dest.Item).CompNfse = compNfse;
            }

            return dest;
        }

        /// <summary>
        /// Builds the service's cancellation request. The Id copied first is overwritten by the
        /// note number on the next line, so the original Id does not reach the service. For the
        /// ESTANCIA municipality both Numero and Id get the reshaped number.
        /// </summary>
        public nfse_webiss_cane.xsd.CancelarNfseEnvio ConverteCancelarNfseEnvio(CancelarNfseEnvio orig)
        {
            nfse_webiss_cane.xsd.CancelarNfseEnvio dest = new nfse_webiss_cane.xsd.CancelarNfseEnvio();
            dest.Pedido = new nfse_webiss_cane.xsd.tcPedidoCancelamento();
            dest.Pedido.InfPedidoCancelamento = new nfse_webiss_cane.xsd.tcInfPedidoCancelamento();
            dest.Pedido.InfPedidoCancelamento.Id = orig.Pedido.InfPedidoCancelamento.Id;

            dest.Pedido.InfPedidoCancelamento.Id = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero;
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse = new nfse_webiss_cane.xsd.tcIdentificacaoNfse();
            // CPF/CNPJ text goes into the Cnpj field whichever choice it held.
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Cnpj = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal;
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero;
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio;

            //tratamento para Estancia Balneária
            if (dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio == ESTANCIA)
            {
                // Same reshaping as in the range query, with the same 12-character threshold:
                // "123400000123" becomes "123401000123". Here it is triggered by the note's own
                // municipality code instead of the configurator key.
                string num = dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero;

                if (num.Length > 11)
                {
                    string s = num.Substring(0, 4);
                    num = num.Substring(4);
                    if (num.StartsWith("0000")) num = "0100" + num.Substring(4);
                    num = s + num;
                }

                dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = num;
                dest.Pedido.InfPedidoCancelamento.Id = num;
            }

            // The numeric cancellation code is sent as its decimal text.
            dest.Pedido.InfPedidoCancelamento.CodigoCancelamento = orig.Pedido.InfPedidoCancelamento.CodigoCancelamento.ToString();
            return dest;
        }

        /// <summary>
        /// Converts a deserialized cancellation reply: messages into ListaMensagemRetorno, or a
        /// confirmation into a RetCancelamento with one NfseCancelamento. An item of neither exact
        /// type leaves dest.Item null.
        /// </summary>
        public CancelarNfseResposta ConverteCancelarNfseResposta(nfse_webiss_canr.xsd.CancelarNfseResposta orig)
        {
            CancelarNfseResposta dest = new CancelarNfseResposta();

            if (orig.Item.GetType() == typeof(nfse_webiss_canr.xsd.CancelarNfseRespostaListaMensagemRetorno))
            {
                dest.Item = new ListaMensagemRetorno();
                ConverteListaMensagemRetornoCan((nfse_webiss_canr.xsd.CancelarNfseRespostaListaMensagemRetorno)orig.Item, (ListaMensagemRetorno)dest.Item);
            }

            if (orig.Item.GetType() == typeof(nfse_webiss_canr.xsd.tcCancelamentoNfse))
            {
                RetCancelamento retCanc = new RetCancelamento();
                retCanc.NfseCancelamento = new tcCancelamentoNfse[1];
                retCanc.NfseCancelamento[0] = new tcCancelamentoNfse();
                retCanc.NfseCancelamento[0].versao = "2.00";

                tcConfirmacaoCancelamento conf = new tcConfirmacaoCancelamento();
                nfse_webiss_canr.xsd.tcConfirmacaoCancelamento origCanc = ((nfse_webiss_canr.xsd.tcCancelamentoNfse)orig.Item).Confirmacao;
                conf.Pedido = new tcPedidoCancelamento();
                conf.Pedido.InfPedidoCancelamento = new tcInfPedidoCancelamento();
                conf.Pedido.InfPedidoCancelamento.Id = origCanc.Pedido.InfPedidoCancelamento.id;
                // The code must be an integer text within sbyte range; other text makes
                // sbyte.Parse throw.
                conf.Pedido.InfPedidoCancelamento.CodigoCancelamento = sbyte.Parse(origCanc.Pedido.InfPedidoCancelamento.CodigoCancelamento);
                conf.Pedido.InfPedidoCancelamento.CodigoCancelamentoSpecified = true;
                conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse = new tcIdentificacaoNfse();
                conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj = new tcCpfCnpj();
                conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.ItemElementName = nfsetipos.ItemChoiceType.Cnpj;
                conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item = origCanc.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Cnpj;
                conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal = origCanc.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal;
                conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio = origCanc.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio;
                conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = origCanc.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero;
                // The date is the second item of InfConfirmacaoCancelamento. Text containing
                // "aaaa" is replaced by the current local date at midnight. Other text must match
                // "dd/M/yyyy HH:mm:ss" exactly, with a two-digit day and a month of one or two
                // digits, or ParseExact throws.
                string dth = origCanc.InfConfirmacaoCancelamento.Items[1].ToString();
                System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.InvariantCulture;
                if (dth.Contains("aaaa"))
                {
                    dth = System.DateTime.Now.ToString("dd") + "/" + System.DateTime.Now.ToString("MM") + "/" + System.DateTime.Now.ToString("yyyy");
                    conf.DataHora = System.DateTime.ParseExact(dth, "dd/MM/yyyy", provider);
                }
                else { conf.DataHora = System.DateTime.ParseExact(dth, "dd/M/yyyy HH:mm:ss", provider); }

                retCanc.NfseCancelamento[0].Confirmacao = conf;
                dest.Item = retCanc;
            }

            return dest;
        }

        /// <summary>
        /// Copies code, message and correction one to one. An absent or empty list returns early,
        /// leaving dest.MensagemRetorno null.
        /// </summary>
        private void ConverteListaMensagemRetornoEnvio(nfse_webiss_elrr.xsd.EnviarLoteRpsRespostaListaMensagemRetorno orig, ListaMensagemRetorno dest)
        {
            if (orig.MensagemRetorno==null || orig.MensagemRetorno.Length == 0) return;

            dest.MensagemRetorno = new tcMensagemRetorno[orig.MensagemRetorno.Length];
            for (int i = 0; i < orig.MensagemRetorno.Length; i++)
            {
                dest.MensagemRetorno[i] = new tcMensagemRetorno();
                dest.MensagemRetorno[i].Codigo = orig.MensagemRetorno[i].Codigo;
                dest.MensagemRetorno[i].Mensagem = orig.MensagemRetorno[i].Mensagem;
                dest.MensagemRetorno[i].Correcao = orig.MensagemRetorno[i].Correcao;
            }
        }
        /// <summary>
        /// Copies code and message of each returned message. Situacao is 3 unless a message arrives
        /// without a code and the first Codigo element of the raw reply is "99999"; then Situacao
        /// becomes 2 and that message's texts are taken from the raw XML by position. Correcao is
        /// not set here.
        /// </summary>
        private void ConverteListaMensagemRetornoClrr(nfse_webiss_clrr.xsd.ConsultarLoteRpsRespostaListaMensagemRetorno orig, ListaMensagemRetorno dest, string xmlResp, out sbyte Situacao)
        {
            Situacao = 3;
            if (orig.MensagemRetorno == null || orig.MensagemRetorno.Length == 0) return;

            // The raw reply is parsed again because the deserialized object can lack the code the
            // raw XML holds.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlResp);
            XmlNodeList xCodigo = xmlDoc.GetElementsByTagName("Codigo", "*");
            XmlNodeList xMensagem = xmlDoc.GetElementsByTagName("Mensagem", "*");

            dest.MensagemRetorno = new tcMensagemRetorno[orig.MensagemRetorno.Length];
            for (int i = 0; i < orig.MensagemRetorno.Length; i++)
            {
                dest.MensagemRetorno[i] = new tcMensagemRetorno();
                dest.MensagemRetorno[i].Codigo = orig.MensagemRetorno[i].Codigo;
                dest.MensagemRetorno[i].Mensagem = orig.MensagemRetorno[i].Mensagem;

                if (dest.MensagemRetorno[i].Codigo == null)
                {
                    // Only the first Codigo of the raw reply decides; later codes are not
                    // compared.
                    if (xCodigo[0].InnerText == "99999")
                    {
                        Situacao = 2;
                        // The message index i picks both the Codigo and the Mensagem; past the last
                        // Codigo element the message keeps no code.
                        if (xCodigo[i] != null) dest.MensagemRetorno[i].Codigo = xCodigo[i].InnerText;
                        dest.MensagemRetorno[i].Mensagem = xMensagem[i].InnerText;
                    }
                }
            }
        }

        /// <summary>
        /// Copies code and message; Correcao is set to an empty string instead of copied. Empty
        /// input leaves dest untouched.
        /// </summary>
        private void ConverteListaMensagemRetornoCrpr(nfse_webiss_crpr.xsd.ConsultarNfseRpsRespostaListaMensagemRetorno orig, ListaMensagemRetorno dest)
        {
            if (orig.MensagemRetorno == null || orig.MensagemRetorno.Length == 0) return;

            dest.MensagemRetorno = new tcMensagemRetorno[orig.MensagemRetorno.Length];
            for (int i = 0; i < orig.MensagemRetorno.Length; i++)
            {
                dest.MensagemRetorno[i] = new tcMensagemRetorno();
                dest.MensagemRetorno[i].Codigo = orig.MensagemRetorno[i].Codigo;
                dest.MensagemRetorno[i].Mensagem = orig.MensagemRetorno[i].Mensagem;
                dest.MensagemRetorno[i].Correcao = "";
            }
        }

        /// <summary>
        /// Same copy as for query-by-RPS replies, with an empty Correcao.
        /// </summary>
        private void ConverteListaMensagemRetornoCnfr(nfse_webiss_cnfr.xsd.ConsultarNfseRespostaListaMensagemRetorno orig, ListaMensagemRetorno dest)
        {

            if (orig.MensagemRetorno == null || orig.MensagemRetorno.Length == 0) return;

            dest.MensagemRetorno = new tcMensagemRetorno[orig.MensagemRetorno.Length];
            for (int i = 0; i < orig.MensagemRetorno.Length; i++)
            {
                dest.MensagemRetorno[i] = new tcMensagemRetorno();
                dest.MensagemRetorno[i].Codigo = orig.MensagemRetorno[i].Codigo;
                dest.MensagemRetorno[i].Mensagem = orig.MensagemRetorno[i].Mensagem;
                dest.MensagemRetorno[i].Correcao = "";
            }
        }

        /// <summary>
        /// Same copy for cancellation replies, with an empty Correcao.
        /// </summary>
        private void ConverteListaMensagemRetornoCan(nfse_webiss_canr.xsd.CancelarNfseRespostaListaMensagemRetorno orig, ListaMensagemRetorno dest)
        {

            if (orig.MensagemRetorno == null || orig.MensagemRetorno.Length == 0) return;

            dest.MensagemRetorno = new tcMensagemRetorno[orig.MensagemRetorno.Length];
            for (int i = 0; i < orig.MensagemRetorno.Length; i++)
            {
                dest.MensagemRetorno[i] = new tcMensagemRetorno();
                dest.MensagemRetorno[i].Codigo = orig.MensagemRetorno[i].Codigo;
                dest.MensagemRetorno[i].Mensagem = orig.MensagemRetorno[i].Mensagem;
                dest.MensagemRetorno[i].Correcao = "";
            }
        }

        /// <summary>
        /// Values shorter than 10 characters are read as four year digits followed by two month
        /// digits and turned into the first day of that month; text shorter than 6 characters makes
        /// Substring throw. Values of 10 or more characters go through Convert.ToDateTime, which
        /// uses the current culture.
        /// </summary>
        private DateTime ConverteCompetencia(string psCompetencia)
        {
            if (psCompetencia.Length < 10)
            {
                //01/07/2017
                System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.InvariantCulture;
                return System.DateTime.ParseExact("01/" + psCompetencia.Substring(4, 2) + "/" + psCompetencia.Substring(0, 4), "dd/MM/yyyy", provider);
            }
            else {
                return Convert.ToDateTime(psCompetencia);
            }

        }

        /// <summary>
        /// Rebuilds an integrator note from a lot-query note. Identification, provider address,
        /// issuing body, RPS identification, service, provider, taker and intermediary are copied.
        /// Among the amounts, only ValorServicos and a derived net value survive; the other amounts
        /// are flagged unspecified so the serializer leaves them out.
        /// </summary>
        private void ConverteNfse(nfse_webiss_clrr.xsd.tcInfNfse nfseOrig, tcInfNfse nfseDest)
        {
            nfseDest.Id = nfseOrig.id;
            nfseDest.Numero = nfseOrig.Numero;
            nfseDest.CodigoVerificacao = nfseOrig.CodigoVerificacao;
            nfseDest.DataEmissao = nfseOrig.DataEmissao;
            nfseDest.NfseSubstituida = null;
            nfseDest.OutrasInformacoes = null;

            if (nfseOrig.Servico != null && nfseOrig.Servico.Valores != null)
            {
                // The net value subtracts only the federal withholdings, each when flagged:
                // services 1000 with PIS 6.50 flagged and IR 15 unflagged give 993.50. Unlike the
                // sending side, withheld ISS and discounts are not subtracted.
                nfseDest.ValoresNfse = new tcValoresNfse();
                nfseDest.ValoresNfse.BaseCalculoSpecified = false;
                nfseDest.ValoresNfse.AliquotaSpecified = false;  
                nfseDest.ValoresNfse.ValorIssSpecified = false;
                // Each retention is subtracted when its Specified flag is set, as when sending.
                nfseDest.ValoresNfse.ValorLiquidoNfse = nfseOrig.Servico.Valores.ValorServicos -
                    (nfseOrig.Servico.Valores.ValorPisSpecified ? nfseOrig.Servico.Valores.ValorPis : 0) -
                    (nfseOrig.Servico.Valores.ValorCofinsSpecified ? nfseOrig.Servico.Valores.ValorCofins : 0) -
                    (nfseOrig.Servico.Valores.ValorInssSpecified ? nfseOrig.Servico.Valores.ValorInss : 0) -
                    (nfseOrig.Servico.Valores.ValorIrSpecified ? nfseOrig.Servico.Valores.ValorIr : 0) -
                    (nfseOrig.Servico.Valores.ValorCsllSpecified ? nfseOrig.Servico.Valores.ValorCsll : 0);
            }
                // The credit value is marked unspecified, so it is not serialized.
                nfseDest.ValorCreditoSpecified = false;
            if (nfseOrig.PrestadorServico != null && nfseOrig.PrestadorServico.Endereco != null)
            {
                nfseDest.EnderecoPrestadorServico = new tcEndereco();
                nfseDest.EnderecoPrestadorServico.Endereco = nfseOrig.PrestadorServico.Endereco.Endereco;
                nfseDest.EnderecoPrestadorServico.Numero = nfseOrig.PrestadorServico.Endereco.Numero;
                nfseDest.EnderecoPrestadorServico.Complemento = nfseOrig.PrestadorServico.Endereco.Complemento;
                nfseDest.EnderecoPrestadorServico.Bairro = nfseOrig.PrestadorServico.Endereco.Bairro;
                // The service's Cidade and Estado fields feed CodigoMunicipio and Uf, and the
                // Cidade flag carries over.
                nfseDest.EnderecoPrestadorServico.CodigoMunicipioSpecified = nfseOrig.PrestadorServico.Endereco.CidadeSpecified;
                nfseDest.EnderecoPrestadorServico.CodigoMunicipio = nfseOrig.PrestadorServico.Endereco.Cidade;
                nfseDest.EnderecoPrestadorServico.Uf = nfseOrig.PrestadorServico.Endereco.Estado;
                nfseDest.EnderecoPrestadorServico.CodigoPaisSpecified = false;
                nfseDest.EnderecoPrestadorServico.Cep = nfseOrig.PrestadorServico.Endereco.Cep.ToString();
            }

            if (nfseOrig.OrgaoGerador != null)
            {
                nfseDest.OrgaoGerador = new tcIdentificacaoOrgaoGerador();
                nfseDest.OrgaoGerador.CodigoMunicipio = nfseOrig.OrgaoGerador.CodigoMunicipio;
                nfseDest.OrgaoGerador.Uf = nfseOrig.OrgaoGerador.Uf;
            }
            // The declaration and its RPS are created even when the reply has no RPS
            // identification.
            nfseDest.DeclaracaoPrestacaoServico = new tcDeclaracaoPrestacaoServico();
            nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico = new tcInfDeclaracaoPrestacaoServico();
            tcInfDeclaracaoPrestacaoServico infDest = nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
            infDest.Rps = new tcInfRps();

            if (nfseOrig.IdentificacaoRps != null)
            {
                infDest.Rps.IdentificacaoRps = new tcIdentificacaoRps();
                infDest.Rps.IdentificacaoRps.Numero = nfseOrig.IdentificacaoRps.Numero;
                infDest.Rps.IdentificacaoRps.Serie = nfseOrig.IdentificacaoRps.Serie;
                infDest.Rps.IdentificacaoRps.Tipo = nfseOrig.IdentificacaoRps.Tipo;
            }   

            //modificação de data
            System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.InvariantCulture;

            // Formatting as a date and parsing it back drops the time part, so the RPS date is
            // midnight of that day.
            infDest.Rps.DataEmissao = System.DateTime.ParseExact(nfseOrig.DataEmissaoRps.ToString("dd/MM/yyyy"), "dd/MM/yyyy", provider);

            // Status is fixed at 1 and no replaced RPS is reported.
            infDest.Rps.Status = 1;
            infDest.Rps.RpsSubstituido = null;
            // Competencia is trimmed before conversion; a null Competencia throws here.
            infDest.Competencia = ConverteCompetencia(nfseOrig.Competencia.Trim());
            infDest.Servico = new tcDadosServico();
            nfse_webiss_clrr.xsd.tcDadosServico servOrig = nfseOrig.Servico;
            tcDadosServico servDest = infDest.Servico;
            if (servOrig.Valores != null)
            {
                infDest.Servico.Valores = new tcValoresDeclaracaoServico();
                nfse_webiss_clrr.xsd.tcValores valOrig = servOrig.Valores;
                tcValoresDeclaracaoServico valDest = servDest.Valores;

                // Only the service amount is carried; every other value is flagged unspecified.
                valDest.ValorServicos = valOrig.ValorServicos;
                valDest.ValorDeducoesSpecified = false;
                valDest.ValorPisSpecified = false;
                valDest.ValorCofinsSpecified = false;
                valDest.ValorInssSpecified = false;
                valDest.ValorIrSpecified = false;
                valDest.ValorCsllSpecified = false;
                valDest.OutrasRetencoesSpecified = false;
                valDest.ValorIssSpecified = false;
                valDest.AliquotaSpecified = false;
                valDest.DescontoIncondicionadoSpecified = false;
                valDest.DescontoCondicionadoSpecified = false;
                servDest.IssRetido = servOrig.Valores.IssRetido;
            }
            servDest.ResponsavelRetencaoSpecified = false;
            servDest.ItemListaServico = servOrig.ItemListaServico;
            servDest.CodigoCnaeSpecified = servOrig.CodigoCnaeSpecified;
            servDest.CodigoCnae = servOrig.CodigoCnae;
            servDest.CodigoTributacaoMunicipio = servOrig.CodigoTributacaoMunicipio;
            servDest.Discriminacao = servOrig.Discriminacao;
            servDest.CodigoMunicipio = servOrig.MunicipioPrestacaoServico;
            // The country code is a fixed value for every converted note.
            servDest.CodigoPais = "1058";
            // Reverse mapping from NaturezaOperacao: 1 and 2 become 1, 3 stays 3, 4, 5 and 6
            // become 5, 6 and 7. Sending maps ExigibilidadeISS 2 to NaturezaOperacao 2, so such a
            // note comes back as 1. Other values leave ExigibilidadeISS unassigned.
            switch (nfseOrig.NaturezaOperacao) {
                case 1: servDest.ExigibilidadeISS = 1; break;
                case 2: servDest.ExigibilidadeISS = 1; break;
                case 3: servDest.ExigibilidadeISS = 3; break;
                case 4: servDest.ExigibilidadeISS = 5; break;
                case 5: servDest.ExigibilidadeISS = 6; break;
                case 6: servDest.ExigibilidadeISS = 7; break;
            }
            servDest.MunicipioIncidenciaSpecified = false;
            servDest.NumeroProcesso = null;
            if (nfseOrig.PrestadorServico != null)
            {
                infDest.Prestador = new tcIdentificacaoPrestador();
                infDest.Prestador.CpfCnpj = new tcCpfCnpj();
                // The provider is reported as a CNPJ regardless of what the service sent.
                infDest.Prestador.CpfCnpj.ItemElementName = ItemChoiceType.Cnpj;
                infDest.Prestador.CpfCnpj.Item = nfseOrig.PrestadorServico.IdentificacaoPrestador.CpfCnpj.Item;
                infDest.Prestador.InscricaoMunicipal = nfseOrig.PrestadorServico.IdentificacaoPrestador.InscricaoMunicipal;
            }    

            if (nfseOrig.TomadorServico != null)
            {
                infDest.Tomador = new tcDadosTomador();
                infDest.Tomador.IdentificacaoTomador = new tcIdentificacaoTomador();
                infDest.Tomador.IdentificacaoTomador.CpfCnpj = new tcCpfCnpj();
                // A Cpf choice stays Cpf; every other choice is reported as Cnpj.
                infDest.Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName = nfseOrig.TomadorServico.IdentificacaoTomador.CpfCnpj.ItemElementName == nfse_webiss_clrr.xsd.ItemChoiceType.Cpf ? ItemChoiceType.Cpf : ItemChoiceType.Cnpj;
                infDest.Tomador.IdentificacaoTomador.CpfCnpj.Item = nfseOrig.TomadorServico.IdentificacaoTomador.CpfCnpj.Item;
                infDest.Tomador.IdentificacaoTomador.InscricaoMunicipal = nfseOrig.TomadorServico.IdentificacaoTomador.InscricaoMunicipal;
                infDest.Tomador.RazaoSocial = nfseOrig.TomadorServico.RazaoSocial;
                if (nfseOrig.TomadorServico.Endereco != null)
                {
                    infDest.Tomador.Endereco = new tcEndereco();
                    infDest.Tomador.Endereco.Endereco = nfseOrig.TomadorServico.Endereco.Endereco;
                    infDest.Tomador.Endereco.Numero = nfseOrig.TomadorServico.Endereco.Numero;
                    infDest.Tomador.Endereco.Complemento = nfseOrig.TomadorServico.Endereco.Complemento;
                    infDest.Tomador.Endereco.Bairro = nfseOrig.TomadorServico.Endereco.Bairro;
                    infDest.Tomador.Endereco.CodigoMunicipioSpecified = nfseOrig.TomadorServico.Endereco.CidadeSpecified;
                    infDest.Tomador.Endereco.CodigoMunicipio = nfseOrig.TomadorServico.Endereco.Cidade;
                    infDest.Tomador.Endereco.Uf = nfseOrig.TomadorServico.Endereco.Estado;
                    infDest.Tomador.Endereco.CodigoPaisSpecified = false;
                    infDest.Tomador.Endereco.Cep = nfseOrig.TomadorServico.Endereco.Cep.ToString();
                }
                if (nfseOrig.TomadorServico.Contato != null)
                {
                    infDest.Tomador.Contato = new tcContato();
                    infDest.Tomador.Contato.Email = nfseOrig.TomadorServico.Contato.Email;
                    infDest.Tomador.Contato.Telefone = nfseOrig.TomadorServico.Contato.Telefone;
                }
            }
            if (nfseOrig.IntermediarioServico != null)
            {
                // The intermediary's identification is rebuilt inside IdentificacaoIntermediario,
                // with the same CPF/CNPJ choice rule as the taker.
                infDest.Intermediario = new tcDadosIntermediario();
                infDest.Intermediario.IdentificacaoIntermediario = new tcIdentificacaoIntermediario();
                infDest.Intermediario.IdentificacaoIntermediario.CpfCnpj = new tcCpfCnpj();
                infDest.Intermediario.IdentificacaoIntermediario.CpfCnpj.ItemElementName = nfseOrig.IntermediarioServico.CpfCnpj.ItemElementName == nfse_webiss_clrr.xsd.ItemChoiceType.Cpf ? ItemChoiceType.Cpf : ItemChoiceType.Cnpj;
                infDest.Intermediario.IdentificacaoIntermediario.CpfCnpj.Item = nfseOrig.IntermediarioServico.CpfCnpj.Item;
                infDest.Intermediario.IdentificacaoIntermediario.InscricaoMunicipal = nfseOrig.IntermediarioServico.InscricaoMunicipal;
                infDest.Intermediario.RazaoSocial = nfseOrig.IntermediarioServico.RazaoSocial;
            }
            infDest.ConstrucaoCivil = null;
            infDest.RegimeEspecialTributacaoSpecified = false;
            // Optant and incentive flags are copied, the latter from the service's
            // cultural-incentive field.
            infDest.OptanteSimplesNacional = nfseOrig.OptanteSimplesNacional;
            infDest.IncentivoFiscal = nfseOrig.IncentivadorCultural;
        }

        /// <summary>
        /// Same field-by-field rebuild as ConverteNfse for range-query notes, with the same
        /// net-value rule and the same NaturezaOperacao mapping. The RPS date keeps its time part
        /// here.
        /// </summary>
        private void ConverteNfseCnfr(nfse_webiss_cnfr.xsd.tcInfNfse nfseOrig, tcInfNfse nfseDest)
        {
            nfseDest.Id = nfseOrig.id;
            nfseDest.Numero = nfseOrig.Numero;
            nfseDest.CodigoVerificacao = nfseOrig.CodigoVerificacao;
            nfseDest.DataEmissao = nfseOrig.DataEmissao;
            nfseDest.NfseSubstituida = null;
            nfseDest.OutrasInformacoes = null;

            if (nfseOrig.Servico != null && nfseOrig.Servico.Valores != null)
            {
                nfseDest.ValoresNfse = new tcValoresNfse();
                nfseDest.ValoresNfse.BaseCalculoSpecified = false;
                nfseDest.ValoresNfse.AliquotaSpecified = false;
                nfseDest.ValoresNfse.ValorIssSpecified = false;
                nfseDest.ValoresNfse.ValorLiquidoNfse = nfseOrig.Servico.Valores.ValorServicos -
                    (nfseOrig.Servico.Valores.ValorPisSpecified ? nfseOrig.Servico.Valores.ValorPis : 0) -
                    (nfseOrig.Servico.Valores.ValorCofinsSpecified ? nfseOrig.Servico.Valores.ValorCofins : 0) -
                    (nfseOrig.Servico.Valores.ValorInssSpecified ? nfseOrig.Servico.Valores.ValorInss : 0) -
                    (nfseOrig.Servico.Valores.ValorIrSpecified ? nfseOrig.Servico.Valores.ValorIr : 0) -
                    (nfseOrig.Servico.Valores.ValorCsllSpecified ? nfseOrig.Servico.Valores.ValorCsll : 0);
            }
            nfseDest.ValorCreditoSpecified = false;
            if (nfseOrig.PrestadorServico != null && nfseOrig.PrestadorServico.Endereco != null)
            {
                nfseDest.EnderecoPrestadorServico = new tcEndereco();
                nfseDest.EnderecoPrestadorServico.Endereco = nfseOrig.PrestadorServico.Endereco.Endereco;
                nfseDest.EnderecoPrestadorServico.Numero = nfseOrig.PrestadorServico.Endereco.Numero;
                nfseDest.EnderecoPrestadorServico.Complemento = nfseOrig.PrestadorServico.Endereco.Complemento;
                nfseDest.EnderecoPrestadorServico.Bairro = nfseOrig.PrestadorServico.Endereco.Bairro;
                nfseDest.EnderecoPrestadorServico.CodigoMunicipioSpecified = nfseOrig.PrestadorServico.Endereco.CidadeSpecified;
                nfseDest.EnderecoPrestadorServico.CodigoMunicipio = nfseOrig.PrestadorServico.Endereco.Cidade;
                nfseDest.EnderecoPrestadorServico.Uf = nfseOrig.PrestadorServico.Endereco.Estado;
                nfseDest.EnderecoPrestadorServico.CodigoPaisSpecified = false;
                nfseDest.EnderecoPrestadorServico.Cep = nfseOrig.PrestadorServico.Endereco.Cep.ToString();
            }
            if (nfseOrig.OrgaoGerador != null)
            {
                nfseDest.OrgaoGerador = new tcIdentificacaoOrgaoGerador();
                nfseDest.OrgaoGerador.CodigoMunicipio = nfseOrig.OrgaoGerador.CodigoMunicipio;
                nfseDest.OrgaoGerador.Uf = nfseOrig.OrgaoGerador.Uf;
            }
            nfseDest.DeclaracaoPrestacaoServico = new tcDeclaracaoPrestacaoServico();
            nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico = new tcInfDeclaracaoPrestacaoServico();
            tcInfDeclaracaoPrestacaoServico infDest = nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
            infDest.Rps = new tcInfRps();
            if (nfseOrig.IdentificacaoRps != null)
            {
                infDest.Rps.IdentificacaoRps = new tcIdentificacaoRps();
                infDest.Rps.IdentificacaoRps.Numero = nfseOrig.IdentificacaoRps.Numero;
                infDest.Rps.IdentificacaoRps.Serie = nfseOrig.IdentificacaoRps.Serie;
                infDest.Rps.IdentificacaoRps.Tipo = nfseOrig.IdentificacaoRps.Tipo;
            }

            // Copied as-is, time of day included, unlike the lot-query conversion.
            infDest.Rps.DataEmissao = nfseOrig.DataEmissaoRps;
            infDest.Rps.Status = 1;
            infDest.Rps.RpsSubstituido = null;
            infDest.Competencia = ConverteCompetencia(nfseOrig.Competencia.Trim());
            infDest.Servico = new tcDadosServico();
            nfse_webiss_cnfr.xsd.tcDadosServico servOrig = nfseOrig.Servico;
            tcDadosServico servDest = infDest.Servico;
            if (servOrig.Valores != null)
            {
                infDest.Servico.Valores = new tcValoresDeclaracaoServico();
                nfse_webiss_cnfr.xsd.tcValores valOrig = servOrig.Valores;
                tcValoresDeclaracaoServico valDest = servDest.Valores;

                valDest.ValorServicos = valOrig.ValorServicos;
                valDest.ValorDeducoesSpecified = false;
                valDest.ValorPisSpecified = false;
                valDest.ValorCofinsSpecified = false;
                valDest.ValorInssSpecified = false;
                valDest.ValorIrSpecified = false;
                valDest.ValorCsllSpecified = false;
                valDest.OutrasRetencoesSpecified = false;
                valDest.ValorIssSpecified = false;
                valDest.AliquotaSpecified = false;
                valDest.DescontoIncondicionadoSpecified = false;
                valDest.DescontoCondicionadoSpecified = false;
                servDest.IssRetido = servOrig.Valores.IssRetido;
            }
            servDest.ResponsavelRetencaoSpecified = false;
            servDest.ItemListaServico = servOrig.ItemListaServico;
            servDest.CodigoCnaeSpecified = servOrig.CodigoCnaeSpecified;
            servDest.CodigoCnae = servOrig.CodigoCnae;
            servDest.CodigoTributacaoMunicipio = servOrig.CodigoTributacaoMunicipio;
            servDest.Discriminacao = servOrig.Discriminacao;
            servDest.CodigoMunicipio = servOrig.MunicipioPrestacaoServico;
            servDest.CodigoPais = "1058";
            switch (nfseOrig.NaturezaOperacao)
            {
                case 1: servDest.ExigibilidadeISS = 1; break;
                case 2: servDest.ExigibilidadeISS = 1; break;
                case 3: servDest.ExigibilidadeISS = 3; break;
                case 4: servDest.ExigibilidadeISS = 5; break;
                case 5: servDest.ExigibilidadeISS = 6; break;
                case 6: servDest.ExigibilidadeISS = 7; break;
            }
            servDest.MunicipioIncidenciaSpecified = false;
            servDest.NumeroProcesso = null;
            if (nfseOrig.PrestadorServico != null)
            {
                infDest.Prestador = new tcIdentificacaoPrestador();
                infDest.Prestador.CpfCnpj = new tcCpfCnpj();
                infDest.Prestador.CpfCnpj.ItemElementName = ItemChoiceType.Cnpj;
                infDest.Prestador.CpfCnpj.Item = nfseOrig.PrestadorServico.IdentificacaoPrestador.CpfCnpj.Item;
                infDest.Prestador.InscricaoMunicipal = nfseOrig.PrestadorServico.IdentificacaoPrestador.InscricaoMunicipal;
            }
            if (nfseOrig.TomadorServico != null)
            {
                infDest.Tomador = new tcDadosTomador();
                infDest.Tomador.IdentificacaoTomador = new tcIdentificacaoTomador();
                infDest.Tomador.IdentificacaoTomador.CpfCnpj = new tcCpfCnpj();
                infDest.Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName = nfseOrig.TomadorServico.IdentificacaoTomador.CpfCnpj.ItemElementName == nfse_webiss_cnfr.xsd.ItemChoiceType.Cpf ? ItemChoiceType.Cpf : ItemChoiceType.Cnpj;
                infDest.Tomador.IdentificacaoTomador.CpfCnpj.Item = nfseOrig.TomadorServico.IdentificacaoTomador.CpfCnpj.Item;
                infDest.Tomador.IdentificacaoTomador.InscricaoMunicipal = nfseOrig.TomadorServico.IdentificacaoTomador.InscricaoMunicipal;
                infDest.Tomador.RazaoSocial = nfseOrig.TomadorServico.RazaoSocial;
                if (nfseOrig.TomadorServico.Endereco != null)
                {
                    infDest.Tomador.Endereco = new tcEndereco();
                    infDest.Tomador.Endereco.Endereco = nfseOrig.TomadorServico.Endereco.Endereco;
                    infDest.Tomador.Endereco.Numero = nfseOrig.TomadorServico.Endereco.Numero;
                    infDest.Tomador.Endereco.Complemento = nfseOrig.TomadorServico.Endereco.Complemento;
                    infDest.Tomador.Endereco.Bairro = nfseOrig.TomadorServico.Endereco.Bairro;
                    infDest.Tomador.Endereco.CodigoMunicipioSpecified = nfseOrig.TomadorServico.Endereco.CidadeSpecified;
                    infDest.Tomador.Endereco.CodigoMunicipio = nfseOrig.TomadorServico.Endereco.Cidade;
                    infDest.Tomador.Endereco.Uf = nfseOrig.TomadorServico.Endereco.Estado;
                    infDest.Tomador.Endereco.CodigoPaisSpecified = false;
                    infDest.Tomador.Endereco.Cep = nfseOrig.TomadorServico.Endereco.Cep.ToString();
                }
                if (nfseOrig.TomadorServico.Contato != null)
                {
                    infDest.Tomador.Contato = new tcContato();
                    infDest.Tomador.Contato.Email = nfseOrig.TomadorServico.Contato.Email;
                    infDest.Tomador.Contato.Telefone = nfseOrig.TomadorServico.Contato.Telefone;
                }
            }
            if (nfseOrig.IntermediarioServico != null)
            {
                infDest.Intermediario = new tcDadosIntermediario();
                infDest.Intermediario.IdentificacaoIntermediario = new tcIdentificacaoIntermediario();
                infDest.Intermediario.IdentificacaoIntermediario.CpfCnpj = new tcCpfCnpj();
                infDest.Intermediario.IdentificacaoIntermediario.CpfCnpj.ItemElementName = nfseOrig.IntermediarioServico.CpfCnpj.ItemElementName == nfse_webiss_cnfr.xsd.ItemChoiceType.Cpf ? ItemChoiceType.Cpf : ItemChoiceType.Cnpj;
                infDest.Intermediario.IdentificacaoIntermediario.CpfCnpj.Item = nfseOrig.IntermediarioServico.CpfCnpj.Item;
                infDest.Intermediario.IdentificacaoIntermediario.InscricaoMunicipal = nfseOrig.IntermediarioServico.InscricaoMunicipal;
                infDest.Intermediario.RazaoSocial = nfseOrig.IntermediarioServico.RazaoSocial;
            }
            infDest.ConstrucaoCivil = null;
            infDest.RegimeEspecialTributacaoSpecified = false;
            infDest.OptanteSimplesNacional = nfseOrig.OptanteSimplesNacional;
            infDest.IncentivoFiscal = nfseOrig.IncentivadorCultural;
        }

        /// <summary>
        /// Same rebuild for query-by-RPS notes. As in the range-query conversion, the RPS date
        /// keeps its time part.
        /// </summary>
        private void ConverteNfseCrpr(nfse_webiss_crpr.xsd.tcInfNfse nfseOrig, tcInfNfse nfseDest)
        {
            nfseDest.Id = nfseOrig.id;
            nfseDest.Numero = nfseOrig.Numero;
            nfseDest.CodigoVerificacao = nfseOrig.CodigoVerificacao;
            nfseDest.DataEmissao = nfseOrig.DataEmissao;
            nfseDest.NfseSubstituida = null;
            nfseDest.OutrasInformacoes = null;

            if (nfseOrig.Servico != null && nfseOrig.Servico.Valores != null)
            {
                nfseDest.ValoresNfse = new tcValoresNfse();
                nfseDest.ValoresNfse.BaseCalculoSpecified = false;
                nfseDest.ValoresNfse.AliquotaSpecified = false;
                nfseDest.ValoresNfse.ValorIssSpecified = false;
                nfseDest.ValoresNfse.ValorLiquidoNfse = nfseOrig.Servico.Valores.ValorServicos -
                    (nfseOrig.Servico.Valores.ValorPisSpecified ? nfseOrig.Servico.Valores.ValorPis : 0) -
                    (nfseOrig.Servico.Valores.ValorCofinsSpecified ? nfseOrig.Servico.Valores.ValorCofins : 0) -
                    (nfseOrig.Servico.Valores.ValorInssSpecified ? nfseOrig.Servico.Valores.ValorInss : 0) -
                    (nfseOrig.Servico.Valores.ValorIrSpecified ? nfseOrig.Servico.Valores.ValorIr : 0) -
                    (nfseOrig.Servico.Valores.ValorCsllSpecified ? nfseOrig.Servico.Valores.ValorCsll : 0);
            }
            nfseDest.ValorCreditoSpecified = false;
            if (nfseOrig.PrestadorServico != null && nfseOrig.PrestadorServico.Endereco != null)
            {
                nfseDest.EnderecoPrestadorServico = new tcEndereco();
                nfseDest.EnderecoPrestadorServico.Endereco = nfseOrig.PrestadorServico.Endereco.Endereco;
                nfseDest.EnderecoPrestadorServico.Numero = nfseOrig.PrestadorServico.Endereco.Numero;
                nfseDest.EnderecoPrestadorServico.Complemento = nfseOrig.PrestadorServico.Endereco.Complemento;
                nfseDest.EnderecoPrestadorServico.Bairro = nfseOrig.PrestadorServico.Endereco.Bairro;
                nfseDest.EnderecoPrestadorServico.CodigoMunicipioSpecified = nfseOrig.PrestadorServico.Endereco.CidadeSpecified;
                nfseDest.EnderecoPrestadorServico.CodigoMunicipio = nfseOrig.PrestadorServico.Endereco.Cidade;
                nfseDest.EnderecoPrestadorServico.Uf = nfseOrig.PrestadorServico.Endereco.Estado;
                nfseDest.EnderecoPrestadorServico.CodigoPaisSpecified = false;
                nfseDest.EnderecoPrestadorServico.Cep = nfseOrig.PrestadorServico.Endereco.Cep.ToString();
            }
            if (nfseOrig.OrgaoGerador != null)
            {
                nfseDest.OrgaoGerador = new tcIdentificacaoOrgaoGerador();
                nfseDest.OrgaoGerador.CodigoMunicipio = nfseOrig.OrgaoGerador.CodigoMunicipio;
                nfseDest.OrgaoGerador.Uf = nfseOrig.OrgaoGerador.Uf;
            }
            nfseDest.DeclaracaoPrestacaoServico = new tcDeclaracaoPrestacaoServico();
            nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico = new tcInfDeclaracaoPrestacaoServico();
            tcInfDeclaracaoPrestacaoServico infDest = nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
            infDest.Rps = new tcInfRps();
            if (nfseOrig.IdentificacaoRps != null)
            {
                infDest.Rps.IdentificacaoRps = new tcIdentificacaoRps();
                infDest.Rps.IdentificacaoRps.Numero = nfseOrig.IdentificacaoRps.Numero;
                infDest.Rps.IdentificacaoRps.Serie = nfseOrig.IdentificacaoRps.Serie;
                infDest.Rps.IdentificacaoRps.Tipo = nfseOrig.IdentificacaoRps.Tipo;
            }

                        // Copied as-is, time of day included.
                        infDest.Rps.DataEmissao = nfseOrig.DataEmissaoRps;
            infDest.Rps.Status = 1;
            infDest.Rps.RpsSubstituido = null;
            infDest.Competencia = ConverteCompetencia(nfseOrig.Competencia.Trim());
            infDest.Servico = new tcDadosServico();
            nfse_webiss_crpr.xsd.tcDadosServico servOrig = nfseOrig.Servico;
            tcDadosServico servDest = infDest.Servico;
            if (servOrig.Valores != null)
            {
                infDest.Servico.Valores = new tcValoresDeclaracaoServico();
                nfse_webiss_crpr.xsd.tcValores valOrig = servOrig.Valores;
                tcValoresDeclaracaoServico valDest = servDest.Valores;

                valDest.ValorServicos = valOrig.ValorServicos;
                valDest.ValorDeducoesSpecified = false;
                valDest.ValorPisSpecified = false;
                valDest.ValorCofinsSpecified = false;
                valDest.ValorInssSpecified = false;
                valDest.ValorIrSpecified = false;
                valDest.ValorCsllSpecified = false;
                valDest.OutrasRetencoesSpecified = false;
                valDest.ValorIssSpecified = false;
                valDest.AliquotaSpecified = false;
                valDest.DescontoIncondicionadoSpecified = false;
                valDest.DescontoCondicionadoSpecified = false;
                servDest.IssRetido = servOrig.Valores.IssRetido;
            }
            servDest.ResponsavelRetencaoSpecified = false;
            servDest.ItemListaServico = servOrig.ItemListaServico;
            servDest.CodigoCnaeSpecified = servOrig.CodigoCnaeSpecified;
            servDest.CodigoCnae = servOrig.CodigoCnae;
            servDest.CodigoTributacaoMunicipio = servOrig.CodigoTributacaoMunicipio;
            servDest.Discriminacao = servOrig.Discriminacao;
            servDest.CodigoMunicipio = servOrig.MunicipioPrestacaoServico;
            servDest.CodigoPais = "1058";
            switch (nfseOrig.NaturezaOperacao)
            {
                case 1: servDest.ExigibilidadeISS = 1; break;
                case 2: servDest.ExigibilidadeISS = 1; break;
                case 3: servDest.ExigibilidadeISS = 3; break;
                case 4: servDest.ExigibilidadeISS = 5; break;
                case 5: servDest.ExigibilidadeISS = 6; break;
                case 6: servDest.ExigibilidadeISS = 7; break;
            }
            servDest.MunicipioIncidenciaSpecified = false;
            servDest.NumeroProcesso = null;
            if (nfseOrig.PrestadorServico != null)
            {
                infDest.Prestador = new tcIdentificacaoPrestador();
                infDest.Prestador.CpfCnpj = new tcCpfCnpj();
                infDest.Prestador.CpfCnpj.ItemElementName = ItemChoiceType.Cnpj;
                infDest.Prestador.CpfCnpj.Item = nfseOrig.PrestadorServico.IdentificacaoPrestador.CpfCnpj.Item;
                infDest.Prestador.InscricaoMunicipal = nfseOrig.PrestadorServico.IdentificacaoPrestador.InscricaoMunicipal;
            }
            if (nfseOrig.TomadorServico != null)
            {
                infDest.Tomador = new tcDadosTomador();
                infDest.Tomador.IdentificacaoTomador = new tcIdentificacaoTomador();
                infDest.Tomador.IdentificacaoTomador.CpfCnpj = new tcCpfCnpj();
                infDest.Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName = nfseOrig.TomadorServico.IdentificacaoTomador.CpfCnpj.ItemElementName == nfse_webiss_crpr.xsd.ItemChoiceType.Cpf ? ItemChoiceType.Cpf : ItemChoiceType.Cnpj;
                infDest.Tomador.IdentificacaoTomador.CpfCnpj.Item = nfseOrig.TomadorServico.IdentificacaoTomador.CpfCnpj.Item;
                infDest.Tomador.IdentificacaoTomador.InscricaoMunicipal = nfseOrig.TomadorServico.IdentificacaoTomador.InscricaoMunicipal;
                infDest.Tomador.RazaoSocial = nfseOrig.TomadorServico.RazaoSocial;
                if (nfseOrig.TomadorServico.Endereco != null)
                {
                    infDest.Tomador.Endereco = new tcEndereco();
                    infDest.Tomador.Endereco.Endereco = nfseOrig.TomadorServico.Endereco.Endereco;
                    infDest.Tomador.Endereco.Numero = nfseOrig.TomadorServico.Endereco.Numero;
                    infDest.Tomador.Endereco.Complemento = nfseOrig.TomadorServico.Endereco.Complemento;
                    infDest.Tomador.Endereco.Bairro = nfseOrig.TomadorServico.Endereco.Bairro;
                    infDest.Tomador.Endereco.CodigoMunicipioSpecified = nfseOrig.TomadorServico.Endereco.CidadeSpecified;
                    infDest.Tomador.Endereco.CodigoMunicipio = nfseOrig.TomadorServico.Endereco.Cidade;
                    infDest.Tomador.Endereco.Uf = nfseOrig.TomadorServico.Endereco.Estado;
                    infDest.Tomador.Endereco.CodigoPaisSpecified = false;
                    infDest.Tomador.Endereco.Cep = nfseOrig.TomadorServico.Endereco.Cep.ToString();
                }
                if (nfseOrig.TomadorServico.Contato != null)
                {
                    infDest.Tomador.Contato = new tcContato();
                    infDest.Tomador.Contato.Email = nfseOrig.TomadorServico.Contato.Email;
                    infDest.Tomador.Contato.Telefone = nfseOrig.TomadorServico.Contato.Telefone;
                }
            }
            if (nfseOrig.IntermediarioServico != null)
            {
                infDest.Intermediario = new tcDadosIntermediario();
                infDest.Intermediario.IdentificacaoIntermediario = new tcIdentificacaoIntermediario();
                infDest.Intermediario.IdentificacaoIntermediario.CpfCnpj = new tcCpfCnpj();
                infDest.Intermediario.IdentificacaoIntermediario.CpfCnpj.ItemElementName = nfseOrig.IntermediarioServico.CpfCnpj.ItemElementName == nfse_webiss_crpr.xsd.ItemChoiceType.Cpf ? ItemChoiceType.Cpf : ItemChoiceType.Cnpj;
                infDest.Intermediario.IdentificacaoIntermediario.CpfCnpj.Item = nfseOrig.IntermediarioServico.CpfCnpj.Item;
                infDest.Intermediario.IdentificacaoIntermediario.InscricaoMunicipal = nfseOrig.IntermediarioServico.InscricaoMunicipal;
                infDest.Intermediario.RazaoSocial = nfseOrig.IntermediarioServico.RazaoSocial;
            }
            infDest.ConstrucaoCivil = null;
            infDest.RegimeEspecialTributacaoSpecified = false;
            infDest.OptanteSimplesNacional = nfseOrig.OptanteSimplesNacional;
            infDest.IncentivoFiscal = nfseOrig.IncentivadorCultural;
        }
        #endregion
        #region unitarios caracter/data/inteiros

        /// <summary>
        /// Builds one CompNfse string from a raw reply by taking the first element with each local
        /// name, wherever it sits. Numero is the first Numero in document order. It is shortened
        /// unless the company's numeroNotaPrefeitura flag is "s". Missing RPS fields get fixed
        /// defaults.
        /// </summary>
        public static string MontaCompNfse(string respPrefeitura, string cnpj)
        {
            XmlDocument outdoc = new XmlDocument();
            outdoc.XmlResolver = null;
            outdoc.LoadXml(respPrefeitura);
            XmlNodeList numeroNfse = outdoc.GetElementsByTagName("Numero", "*");

            XmlNodeList identificacaoRps = outdoc.GetElementsByTagName("IdentificacaoRps", "*");
            XmlNodeList listaInfDeclaracao = outdoc.GetElementsByTagName("InfDeclaracaoPrestacaoServico", "*");
            XmlNodeList listaDataEmissao = outdoc.GetElementsByTagName("DataEmissaoRps", "*");
            XmlNodeList listaOptanteSN = outdoc.GetElementsByTagName("OptanteSimplesNacional", "*");
            XmlNodeList listaSubstituida = outdoc.GetElementsByTagName("NfseSubstituida", "*");

            // The first IdentificacaoRps's children are read by position: 0 number, 1 series, 2
            // type. Fewer children throw and end in the caller's E99 catch.
            string rpsNumero = identificacaoRps != null && identificacaoRps.Count > 0 ? identificacaoRps[0].ChildNodes[0].InnerText : "";
            string rpsSerie = identificacaoRps != null && identificacaoRps.Count > 0 ? identificacaoRps[0].ChildNodes[1].InnerText : "";
            string rpsTipo = identificacaoRps != null && identificacaoRps.Count > 0 ? identificacaoRps[0].ChildNodes[2].InnerText : "";

            string data = "";
            string numero = "";

            // The flag file is read here and read again for a substituted note, so each call can
            // open integrador_nfse.xml twice.
            if (!CarregaParamNumeroNotaPrefeitura(cnpj))
                numero = retornaNumeroNfse(numeroNfse[0].InnerText);
            else
                numero = numeroNfse[0].InnerText;

            // The date is the text of the second child of the first InfDeclaracaoPrestacaoServico,
            // taken by position. Without that element, the first DataEmissaoRps is used.
            if (listaInfDeclaracao != null && listaInfDeclaracao.Count > 0)
            {
                data = listaInfDeclaracao[0].ChildNodes[1].InnerText;
            }
            else
            {
                if (listaDataEmissao != null && listaDataEmissao.Count > 0)
                {
                    data = listaDataEmissao[0].InnerText;
                }
            }
                
            // The incentive flag is written as "2" whatever the reply says.
            string incentivo = "2";

            XmlNodeList dataEmis = outdoc.GetElementsByTagName("DataEmissao", "*");
            XmlNodeList codVerif = outdoc.GetElementsByTagName("CodigoVerificacao", "*");

            string dthEmissao = "";
            if (dataEmis != null && dataEmis.Count > 0) dthEmissao = dataEmis[0].InnerText;

            // An issue date of 16 to 18 characters, such as a yyyy-MM-ddTHH:mm value, gets ":00"
            // appended so it carries seconds.
            if (dthEmissao.Length > 15 && dthEmissao.Length < 19) dthEmissao += ":00";

            // With no RPS date the issue date stands in. A date-only value of 10 characters gets
            // "T00:00:00", giving 19 characters.
            if (data.Equals("")) data = dthEmissao;
            if (data.Length < 12) data += "T00:00:00"; 

            // The first CodigoVerificacao is read without a count check; a reply lacking it
            // throws, and the caller's catch answers E99.
            string resp = "<CompNfse><Nfse versao=\"2.00\"><InfNfse><Numero>" + numero + "</Numero>" +
                            "<CodigoVerificacao>" + codVerif[0].InnerText + "</CodigoVerificacao>" +
                            "<DataEmissao>" + dthEmissao + "</DataEmissao>";
            // A substituted note number is reshaped by the same flag rule as the note number.
            if (listaSubstituida != null && listaSubstituida.Count > 0)
            {
                string nfseSubstituida = "";

                if (!CarregaParamNumeroNotaPrefeitura(cnpj))
                    nfseSubstituida = retornaNumeroNfse(listaSubstituida[0].InnerText);
                else
                    nfseSubstituida = listaSubstituida[0].InnerText;

                resp += "<NfseSubstituida>" + nfseSubstituida + "</NfseSubstituida>";
            }

            // Blank RPS number and series become "0" and a blank type becomes "1". Competencia
            // repeats the RPS date.
            resp += "<DeclaracaoPrestacaoServico>" + 
                            "<InfDeclaracaoPrestacaoServico>" +
                               "<Rps>" + 
                                    "<IdentificacaoRps>" +
		                                "<Numero>" + (rpsNumero.Trim()!="" ? rpsNumero:"0") + "</Numero>" +
		                                "<Serie>" + (rpsSerie.Trim()!="" ? rpsSerie : "0") + "</Serie>" +
		                                "<Tipo>" + (rpsTipo.Trim()!="" ? rpsTipo : "1") + "</Tipo>" +
	                                "</IdentificacaoRps>" +
		                            "<DataEmissao>" + data + "</DataEmissao>" +
		                            "<Status>1</Status>" +
	                            "</Rps>" +
                                "<Competencia>" + data + "</Competencia>";
                            
            // The optant flag is emitted only when the reply has one.
            if (listaOptanteSN != null && listaOptanteSN.Count > 0) resp += "<OptanteSimplesNacional>" + listaOptanteSN[0].InnerText + "</OptanteSimplesNacional>";

            resp += "<IncentivoFiscal>" + incentivo + "</IncentivoFiscal>";

            resp += "</InfDeclaracaoPrestacaoServico>" +
               "</DeclaracaoPrestacaoServico>" +
               "</InfNfse>" +
            "</Nfse>" +
            "</CompNfse>";

            return resp;
        }

        /// <summary>
        /// Reads integrador_nfse.xml, a relative path resolved against the process's current
        /// directory. Its second top-level node is taken as the company list, so the file needs a
        /// node, such as an XML declaration, before that list. Each company whose first child's
        /// text equals cnpj has its later siblings searched for numeroNotaPrefeitura. Only the
        /// exact lowercase text "s" returns true.
        /// </summary>
        public static bool CarregaParamNumeroNotaPrefeitura(string cnpj)
        {
            XmlDocument outdoc = new XmlDocument();
            outdoc.Load("integrador_nfse.xml");

            XmlNode empresas = outdoc.FirstChild.NextSibling;

            string numeroNotaPrefeitura = "";

            // All companies are scanned, so if the same CNPJ appears twice, the last
            // numeroNotaPrefeitura found wins.
            foreach (XmlNode empresa in empresas)
            {
                XmlNode param = empresa.FirstChild;
                if (param.InnerText.Equals(cnpj))
                {
                    param = param.NextSibling;
                    while (param != null)
                    {
                        if (param.LocalName.Equals("numeroNotaPrefeitura")) numeroNotaPrefeitura = param.InnerText;
                        param = param.NextSibling;
                    }
                }
            }

            return (numeroNotaPrefeitura.Equals("s"));
        }

        /// <summary>
        /// Shortens a note number. Numbers longer than 11 characters lose their first four
        /// characters, the next four become "0000", and the rest is parsed as long, which drops
        /// leading zeros. "123400000123" and "123401000123" both end as "123". The result must then
        /// fit an int; shorter numbers such as "456" just round-trip.
        /// </summary>
        public static string retornaNumeroNfse(string numeroNfse)
        {
            int numNota = 0;

            if (numeroNfse.Trim().Length > 11)
            {
                string s = numeroNfse.Substring(4);
                if (!s.StartsWith("0000")) s = "0000" + s.Substring(4);
                numeroNfse = long.Parse(s).ToString();
            }

            if (numeroNfse != null && numeroNfse != "")
            {
                // When int.Parse fails, the first character is dropped and parsing is tried once
                // more: "A123" gives 123. A second failure propagates.
                try { numNota = int.Parse(numeroNfse); }
                catch { numNota = int.Parse(numeroNfse.Substring(1)); }
            }

            // An empty number yields "0".
            return numNota.ToString();
        }

        /// <summary>
        /// Builds the E99 lot-status reply. "1" reads as not received and any other text as not
        /// processed, and the given situation is echoed in &lt;Situacao&gt;.
        /// </summary>
        public static string LoteNaoProcessado(string sit)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                    "<ConsultarLoteRpsResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                    "<Situacao>" + sit + "</Situacao>" +
                    "<ListaMensagemRetorno>" +
                    "<MensagemRetorno>" +
                    "<Codigo>E99</Codigo>" +
                    "<Mensagem>" + (sit.Equals("1") ? "Lote não Recebido." : "Lote não Processado.") + "</Mensagem>" +
                    "<Correcao>Consulte o lote novamente mais tarde</Correcao>" +
                    "</MensagemRetorno>" +
                    "</ListaMensagemRetorno></ConsultarLoteRpsResposta>";
        }

		/// <summary>
		/// Any element named Numero anywhere in the cancellation reply counts as success; the
		/// confirmation is then rebuilt from the request by MontaRetCancelamento. Otherwise the
		/// reply's messages are relayed, escaped, with missing children left empty. The bare catch
		/// answers a fixed E99 without the exception text.
		/// </summary>
		public string ConverteCancelarNfseRespostaOrig(string respPref, BeltaroCancelarNfseEnvio envio)
        {
            string resposta;

            try
            {
                XmlDocument outdoc = new XmlDocument();
                outdoc.XmlResolver = null;
                XmlNodeList nl = null;
                outdoc.LoadXml(respPref);
                nl = outdoc.GetElementsByTagName("Numero", "*");

				if (nl != null && nl.Count > 0)
                {
                    resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                    "<CancelarNfseResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                    MontaRetCancelamento(respPref, envio) +
                    "</CancelarNfseResposta>";
                }
                else
                {
                    nl = outdoc.GetElementsByTagName("MensagemRetorno", "*");
                    respPref = "";
                    foreach (XmlNode n in nl)
                    {
                        string cod = n.ChildNodes.Item(0)!=null? System.Security.SecurityElement.Escape(n.ChildNodes.Item(0).InnerText) : "";
                        string msg = n.ChildNodes.Item(1) != null ? System.Security.SecurityElement.Escape(n.ChildNodes.Item(1).InnerText) : "";
                        string corr = n.ChildNodes.Item(2) != null ? System.Security.SecurityElement.Escape(n.ChildNodes.Item(2).InnerText) : "";

                        respPref += "<MensagemRetorno><Codigo>" + cod + "</Codigo>" +
                            "<Mensagem>" + msg + "</Mensagem>" +
                            "<Correcao>" + corr + "</Correcao></MensagemRetorno>";
                    }

                    resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                    "<CancelarNfseResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                    "<ListaMensagemRetorno>" + respPref + "</ListaMensagemRetorno>" +
                    "</CancelarNfseResposta>";
                }
            }
            catch
            {
                // No exception details are available here, so the log records only that the catch
                // ran.
                Log.WriteLine("Nota com erro 2: catch");
                resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                    "<CancelarNfseResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno>" +
                    "<MensagemRetorno>" +
                    "<Codigo>E99</Codigo><Mensagem>Erro de exceção no plugin_rpptecnologiaws</Mensagem>" +
                    "<Correcao>Verficiar Log do integrador para identificar erro.</Correcao>" +
                    "</MensagemRetorno>" +
                    "</ListaMensagemRetorno>" +
                    "</CancelarNfseResposta>";
            }

            return resposta;
        }

        /// <summary>
        /// Rewrites the first Numero's value with retornaNumeroNfse unless the company's flag is
        /// "s". String.Replace changes every exact "&lt;Numero&gt;value&lt;/Numero&gt;" occurrence,
        /// so another element with the same number is rewritten too, while prefixed tags are left
        /// untouched.
        /// </summary>
        public string verificaNumeroNfse(string resp, string cnpj)
        {
            if (!CarregaParamNumeroNotaPrefeitura(cnpj))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(resp);
                XmlNodeList nlNumero = xmlDoc.GetElementsByTagName("Numero", "*");

                if (nlNumero != null && nlNumero.Count > 0)
                {
                    string num = nlNumero[0].InnerText;
                    string number = retornaNumeroNfse(num);

                    resp = resp.Replace("<Numero>" + num + "</Numero>", "<Numero>" + number + "</Numero>");
                }
            }

            return resp;
        }

		/// <summary>
		/// Builds the cancellation confirmation from the request alone; respPrefeitura is not read.
		/// CodigoCancelamento is written as 2 and the version as "2.01" whatever the request held.
		/// The CPF/CNPJ text is written as Cnpj.
		/// </summary>
		public static string MontaRetCancelamento(string respPrefeitura, BeltaroCancelarNfseEnvio envio)
		{
            // a resposta do provedor ficou ruim, todas as vezes montaremos a mão
            string numeroNfse = envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero;
            // The same CPF/CNPJ text serves as the key for the flag lookup and as the value
            // written into the confirmation.
            string cnpj = envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;
            // The confirmation time is the local clock at the moment the reply is built, not a
            // time reported by the service.
            string data = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            string numero = "";
            // The number is reduced by retornaNumeroNfse when the numeroNotaPrefeitura flag is
            // not "s", as in MontaCompNfse.
            if (!CarregaParamNumeroNotaPrefeitura(cnpj))
                numero = retornaNumeroNfse(numeroNfse);
            else
                numero = numeroNfse;

            string resp = "<RetCancelamento><NfseCancelamento versao=\"2.01\"><Confirmacao><Pedido><InfPedidoCancelamento>" +
                    "<IdentificacaoNfse><Numero>" + numero + "</Numero>" +
                    "<CpfCnpj><Cnpj>" + cnpj + "</Cnpj></CpfCnpj>" +
                    "<InscricaoMunicipal>" + envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal + "</InscricaoMunicipal>" +
                    "<CodigoMunicipio>" + envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio.ToString() + "</CodigoMunicipio>" +
                    "</IdentificacaoNfse><CodigoCancelamento>2</CodigoCancelamento></InfPedidoCancelamento></Pedido>" +
                    "<DataHora>" + data + "</DataHora></Confirmacao></NfseCancelamento></RetCancelamento>";

            return resp;
        }

        /// <summary>
        /// Numbers longer than nine characters lose their first four characters: "1234000123"
        /// becomes "000123". Shorter numbers are returned unchanged.
        /// </summary>
        private string FormataNumero(string psnumero)
        {
            if (psnumero.Length > 9)
            {
                return psnumero.Substring(4);
            }
            else {
                return psnumero;
            }
        }
        #endregion
    }
}
