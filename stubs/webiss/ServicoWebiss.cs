// Substituto do serviço NfseServices do WebISS (ABRASF 1.0, SOAP 1.1 document/literal), para
// rodar o plugin sem o provedor: recebe os lotes, emite as NFS-e e guarda tudo em memória,
// respondendo no leiaute das respostas ABRASF 1.0.
//   mono webiss.exe http://127.0.0.1:8089/
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Xml;

namespace webiss
{
    /// <summary>
    /// Serves the ABRASF 1.0 operations over HTTP, handling one request at a time on a background
    /// thread that Inicia starts; Para closes the listener, which makes GetContext throw and ends
    /// that loop. Each request is a SOAP envelope whose first Body child names the operation. The
    /// XML text in that child's msg element is parsed and dispatched by local name through Executa,
    /// and the answer's OuterXml goes back as escaped text inside a Result element in the tempuri
    /// namespace; any exception instead becomes a Fault with status 500. RecepcionarLoteRps checks
    /// every RPS first and emits notes only when no message was recorded. Once the prestador checks
    /// pass, it stores the lote under protocol count+1 even if its RPS checks failed. The query and
    /// cancel operations read the shared lotes and notas, matching by CNPJ and either the RPS key
    /// number-series-type or the note number. A note number is the first four characters of the RPS
    /// DataEmissao followed by a shared counter padded to 11 digits.
    /// </summary>
    public class ServicoWebiss
    {
        private const string NAMESPACE = "http://www.abrasf.org.br/nfse";
        private const string SOAP = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string TEMPURI = "http://tempuri.org/";

        private class Lote
        {
            public string Cnpj;
            public string NumeroLote;
            public XmlElement ListaMensagemRetorno;
            public List<Nota> Notas = new List<Nota>();
        }

        private class Nota
        {
            public string Numero;
            public string Cnpj;
            public string Rps;
            public bool Cancelada;
            public XmlElement CompNfse;
        }

        private HttpListener listener;
        private XmlDocument dados = new XmlDocument();
        private Dictionary<string, Lote> lotes = new Dictionary<string, Lote>();
        private List<Nota> notas = new List<Nota>();
        private long sequencia = 0;

        public static void Main(string[] args)
        {
            string prefixo = args.Length > 0 ? args[0] : "http://127.0.0.1:8089/";
            new ServicoWebiss().Inicia(prefixo);
            Console.WriteLine("WebISS atendendo em " + prefixo);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Inicia(string prefixo)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(prefixo);
            listener.Start();
            Thread t = new Thread(Atende);
            t.IsBackground = true;
            t.Start();
        }

        public void Para()
        {
            listener.Close();
        }

        private void Atende()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }

                XmlDocument envelope = new XmlDocument();
                XmlElement corpo = envelope.CreateElement("s", "Body", SOAP);
                envelope.AppendChild(envelope.CreateElement("s", "Envelope", SOAP)).AppendChild(corpo);
                try
                {
                    XmlDocument soap = new XmlDocument();
                    soap.Load(ctx.Request.InputStream);
                    XmlNode operacao = soap.GetElementsByTagName("Body", SOAP)[0].FirstChild;
                    XmlDocument pedido = new XmlDocument();
                    pedido.LoadXml(Texto(operacao, "msg"));

                    XmlElement resultado = envelope.CreateElement(operacao.LocalName + "Result", TEMPURI);
                    resultado.InnerText = Executa(operacao.LocalName, pedido.DocumentElement).OuterXml;
                    corpo.AppendChild(envelope.CreateElement(operacao.LocalName + "Response", TEMPURI)).AppendChild(resultado);
                }
                catch (Exception ex)
                {
                    // o pedido que não se lê volta como SOAP Fault
                    XmlElement falha = envelope.CreateElement("s", "Fault", SOAP);
                    falha.AppendChild(envelope.CreateElement("faultcode")).InnerText = "s:Client";
                    falha.AppendChild(envelope.CreateElement("faultstring")).InnerText = ex.Message;
                    corpo.RemoveAll();
                    corpo.AppendChild(falha);
                    ctx.Response.StatusCode = 500;
                }

                byte[] saida = new System.Text.UTF8Encoding(false).GetBytes(envelope.OuterXml);
                ctx.Response.ContentType = "text/xml; charset=utf-8";
                ctx.Response.ContentLength64 = saida.Length;
                ctx.Response.OutputStream.Write(saida, 0, saida.Length);
                ctx.Response.Close();
            }
        }

        private XmlElement Executa(string operacao, XmlElement pedido)
        {
            switch (operacao)
            {
                case "RecepcionarLoteRps": return RecepcionarLoteRps(pedido);
                case "ConsultarSituacaoLoteRps": return ConsultarSituacaoLoteRps(pedido);
                case "ConsultarLoteRps": return ConsultarLoteRps(pedido);
                case "ConsultarNfsePorRps": return ConsultarNfsePorRps(pedido);
                case "ConsultarNfse": return ConsultarNfse(pedido);
                case "CancelarNfse": return CancelarNfse(pedido);
            }
            throw new InvalidOperationException("Operação desconhecida: " + operacao);
        }

        #region operações

        private XmlElement RecepcionarLoteRps(XmlElement pedido)
        {
            XmlNode loteRps = Filho(pedido, "LoteRps");
            Lote lote = new Lote();
            lote.Cnpj = Texto(loteRps, "Cnpj");
            lote.NumeroLote = Texto(loteRps, "NumeroLote");
            lote.ListaMensagemRetorno = dados.CreateElement("ListaMensagemRetorno", NAMESPACE);
            XmlNodeList listaRps = ((XmlElement)loteRps).GetElementsByTagName("InfRps", "*");

            XmlElement resposta = Resposta("EnviarLoteRpsResposta");
            if (lote.Cnpj == "")
                return Erro(resposta, "E46", "CNPJ do prestador não informado.", "Informe o CNPJ do prestador no lote.");
            if (Texto(loteRps, "InscricaoMunicipal") == "")
                return Erro(resposta, "E47", "Inscrição municipal do prestador não informada.", "Informe a inscrição municipal do prestador no lote.");
            if (listaRps.Count == 0)
                return Erro(resposta, "E69", "Lote sem RPS.", "Informe ao menos um RPS no lote.");

            // processa o lote na recepção: cada RPS é conferido e, se todos passam, cada um vira uma NFS-e
            HashSet<string> vistos = new HashSet<string>();
            foreach (XmlNode infRps in listaRps)
            {
                string rps = IdentificaRps(Filho(infRps, "IdentificacaoRps"));
                string valor = Texto(infRps, "Servico/Valores/ValorServicos");
                if (Texto(infRps, "Servico/Discriminacao").Trim() == "")
                    Mensagem(lote.ListaMensagemRetorno, "E15", "RPS " + rps + ": discriminação do serviço não informada.", "Informe a discriminação do serviço.");
                if (valor == "" || decimal.Parse(valor, CultureInfo.InvariantCulture) <= 0)
                    Mensagem(lote.ListaMensagemRetorno, "E16", "RPS " + rps + ": valor dos serviços não informado.", "Informe o valor dos serviços.");
                if (BuscaNota(lote.Cnpj, rps, null) != null || !vistos.Add(rps))
                    Mensagem(lote.ListaMensagemRetorno, "E10", "RPS " + rps + " já informado.", "Informe outro número de RPS.");
            }

            if (!lote.ListaMensagemRetorno.HasChildNodes)
            {
                foreach (XmlNode infRps in listaRps)
                    lote.Notas.Add(EmiteNfse(lote.Cnpj, infRps));
                notas.AddRange(lote.Notas);
            }

            string protocolo = (lotes.Count + 1).ToString();
            lotes.Add(protocolo, lote);

            Elemento(resposta, "NumeroLote", lote.NumeroLote);
            Elemento(resposta, "DataRecebimento", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
            Elemento(resposta, "Protocolo", protocolo);
            return resposta;
        }

        private XmlElement ConsultarSituacaoLoteRps(XmlElement pedido)
        {
            XmlElement resposta = Resposta("ConsultarSituacaoLoteRpsResposta");
            Lote lote = BuscaLote(pedido);
            if (lote == null)
                return Erro(resposta, "E86", "Número do protocolo não encontrado para o prestador.", "Confira o protocolo e o CNPJ do prestador.");

            // 3: processado com erro, 4: processado com sucesso
            Elemento(resposta, "NumeroLote", lote.NumeroLote);
            Elemento(resposta, "Situacao", lote.Notas.Count > 0 ? "4" : "3");
            return resposta;
        }

        private XmlElement ConsultarLoteRps(XmlElement pedido)
        {
            XmlElement resposta = Resposta("ConsultarLoteRpsResposta");
            Lote lote = BuscaLote(pedido);
            if (lote == null)
                return Erro(resposta, "E86", "Número do protocolo não encontrado para o prestador.", "Confira o protocolo e o CNPJ do prestador.");
            if (lote.Notas.Count == 0)
            {
                resposta.AppendChild(resposta.OwnerDocument.ImportNode(lote.ListaMensagemRetorno, true));
                return resposta;
            }

            XmlElement lista = Elemento(resposta, "ListaNfse", null);
            foreach (Nota nota in lote.Notas)
                lista.AppendChild(resposta.OwnerDocument.ImportNode(nota.CompNfse, true));
            return resposta;
        }

        private XmlElement ConsultarNfsePorRps(XmlElement pedido)
        {
            XmlElement resposta = Resposta("ConsultarNfseRpsResposta");
            Nota nota = BuscaNota(Texto(pedido, "Prestador/Cnpj"), IdentificaRps(Filho(pedido, "IdentificacaoRps")), null);
            if (nota == null)
                return Erro(resposta, "E92", "RPS não encontrado para o prestador.", "Confira o número, a série e o tipo do RPS.");

            resposta.AppendChild(resposta.OwnerDocument.ImportNode(nota.CompNfse, true));
            return resposta;
        }

        private XmlElement ConsultarNfse(XmlElement pedido)
        {
            XmlElement resposta = Resposta("ConsultarNfseResposta");
            Nota nota = BuscaNota(Texto(pedido, "Prestador/Cnpj"), null, Texto(pedido, "NumeroNfse"));
            if (nota == null)
                return Erro(resposta, "E78", "NFS-e não encontrada para o prestador.", "Confira o número da NFS-e.");

            Elemento(resposta, "ListaNfse", null).AppendChild(resposta.OwnerDocument.ImportNode(nota.CompNfse, true));
            return resposta;
        }

        private XmlElement CancelarNfse(XmlElement pedido)
        {
            XmlElement resposta = Resposta("CancelarNfseResposta");
            XmlNode pedidoCancelamento = Filho(pedido, "Pedido");
            XmlNode identificacao = Filho(pedidoCancelamento, "InfPedidoCancelamento/IdentificacaoNfse");
            Nota nota = BuscaNota(Texto(identificacao, "Cnpj"), null, Texto(identificacao, "Numero"));
            if (nota == null)
                return Erro(resposta, "E78", "NFS-e não encontrada para o prestador.", "Confira o número da NFS-e.");
            if (nota.Cancelada)
                return Erro(resposta, "E79", "NFS-e " + nota.Numero + " já está cancelada.", "Não é preciso cancelar a NFS-e de novo.");

            nota.Cancelada = true;
            XmlElement confirmacao = Elemento(Elemento(resposta, "Cancelamento", null), "Confirmacao", null);
            confirmacao.SetAttribute("Id", "C" + nota.Numero);
            Copia(confirmacao, pedidoCancelamento, "Pedido");
            XmlElement inf = Elemento(confirmacao, "InfConfirmacaoCancelamento", null);
            Elemento(inf, "Sucesso", "true");
            Elemento(inf, "DataHora", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
            return resposta;
        }

        #endregion

        #region notas e lotes

        /// <summary>
        /// Emite a NFS-e do RPS: número com o ano de emissão do RPS e a sequência de 11 dígitos,
        /// código de verificação, data de emissão e os dados do próprio RPS
        /// </summary>
        private Nota EmiteNfse(string cnpj, XmlNode infRps)
        {
            string dataRps = Texto(infRps, "DataEmissao");
            Nota nota = new Nota();
            nota.Cnpj = cnpj;
            nota.Rps = IdentificaRps(Filho(infRps, "IdentificacaoRps"));
            nota.Numero = dataRps.Substring(0, 4) + (++sequencia).ToString("D11");

            nota.CompNfse = dados.CreateElement("CompNfse", NAMESPACE);
            XmlElement inf = Elemento(Elemento(nota.CompNfse, "Nfse", null), "InfNfse", null);
            inf.SetAttribute("Id", "N" + nota.Numero);
            Elemento(inf, "Numero", nota.Numero);
            Elemento(inf, "CodigoVerificacao", Guid.NewGuid().ToString("N").Substring(0, 9).ToUpper());
            Elemento(inf, "DataEmissao", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
            Copia(inf, Filho(infRps, "IdentificacaoRps"), "IdentificacaoRps");
            Elemento(inf, "DataEmissaoRps", dataRps);
            Copia(inf, Filho(infRps, "NaturezaOperacao"), "NaturezaOperacao");
            Copia(inf, Filho(infRps, "OptanteSimplesNacional"), "OptanteSimplesNacional");
            Copia(inf, Filho(infRps, "IncentivadorCultural"), "IncentivadorCultural");
            Elemento(inf, "Competencia", dataRps);

            XmlNode substituido = Filho(infRps, "RpsSubstituido");
            Nota anterior = substituido == null ? null : BuscaNota(cnpj, IdentificaRps(substituido), null);
            if (anterior != null)
                Elemento(inf, "NfseSubstituida", anterior.Numero);

            Copia(inf, Filho(infRps, "Servico"), "Servico", "CodigoMunicipio", "MunicipioPrestacaoServico");
            XmlElement prestador = Elemento(Elemento(inf, "PrestadorServico", null), "IdentificacaoPrestador", null);
            Elemento(Elemento(prestador, "CpfCnpj", null), "Cnpj", Texto(infRps, "Prestador/Cnpj"));
            Elemento(prestador, "InscricaoMunicipal", Texto(infRps, "Prestador/InscricaoMunicipal"));
            Copia(inf, Filho(infRps, "Tomador"), "TomadorServico", "CodigoMunicipio", "Cidade", "Uf", "Estado");
            return nota;
        }

        private Nota BuscaNota(string cnpj, string rps, string numero)
        {
            foreach (Nota nota in notas)
            {
                if (nota.Cnpj == cnpj && (rps == null || nota.Rps == rps) && (numero == null || nota.Numero == numero))
                    return nota;
            }
            return null;
        }

        private Lote BuscaLote(XmlElement pedido)
        {
            Lote lote;
            if (lotes.TryGetValue(Texto(pedido, "Protocolo"), out lote) && lote.Cnpj == Texto(pedido, "Prestador/Cnpj"))
                return lote;
            return null;
        }

        private static string IdentificaRps(XmlNode identificacao)
        {
            return Texto(identificacao, "Numero") + "-" + Texto(identificacao, "Serie") + "-" + Texto(identificacao, "Tipo");
        }

        #endregion

        #region XML

        /// <summary>
        /// Nó pelo caminho de nomes locais a partir de "no" (o namespace não importa), ou null
        /// </summary>
        private static XmlNode Filho(XmlNode no, string caminho)
        {
            foreach (string nome in caminho.Split('/'))
            {
                XmlNode achado = null;
                if (no != null)
                {
                    foreach (XmlNode filho in no.ChildNodes)
                    {
                        if (filho.LocalName == nome) { achado = filho; break; }
                    }
                }
                no = achado;
            }
            return no;
        }

        private static string Texto(XmlNode no, string caminho)
        {
            XmlNode achado = Filho(no, caminho);
            return achado == null ? "" : achado.InnerText;
        }

        private static XmlElement Resposta(string nome)
        {
            XmlDocument doc = new XmlDocument();
            return (XmlElement)doc.AppendChild(doc.CreateElement(nome, NAMESPACE));
        }

        private static XmlElement Elemento(XmlNode pai, string nome, string texto)
        {
            XmlElement e = pai.OwnerDocument.CreateElement(nome, NAMESPACE);
            if (texto != null) e.InnerText = texto;
            return (XmlElement)pai.AppendChild(e);
        }

        /// <summary>
        /// Copia "origem" para um novo elemento "nome" em "pai", quando há origem, com o Id e os
        /// elementos no namespace da resposta; "trocas" são pares (nome no pedido, nome na resposta)
        /// </summary>
        private static void Copia(XmlNode pai, XmlNode origem, string nome, params string[] trocas)
        {
            if (origem == null) return;
            XmlElement destino = Elemento(pai, nome, null);
            XmlAttribute id = origem.Attributes["Id"];
            if (id != null) destino.SetAttribute("Id", id.Value);
            foreach (XmlNode filho in origem.ChildNodes)
            {
                if (filho.NodeType != XmlNodeType.Element)
                {
                    destino.AppendChild(pai.OwnerDocument.ImportNode(filho, true));
                    continue;
                }
                int i = Array.IndexOf(trocas, filho.LocalName);
                Copia(destino, filho, i >= 0 && i % 2 == 0 ? trocas[i + 1] : filho.LocalName, trocas);
            }
        }

        private static void Mensagem(XmlNode lista, string codigo, string mensagem, string correcao)
        {
            XmlElement m = Elemento(lista, "MensagemRetorno", null);
            Elemento(m, "Codigo", codigo);
            Elemento(m, "Mensagem", mensagem);
            Elemento(m, "Correcao", correcao);
        }

        private static XmlElement Erro(XmlElement resposta, string codigo, string mensagem, string correcao)
        {
            Mensagem(Elemento(resposta, "ListaMensagemRetorno", null), codigo, mensagem, correcao);
            return resposta;
        }

        #endregion
    }
}
