// A parte do host (o gateway de NFS-e) que chama o plugin: lê o pedido ABRASF 2.0x do arquivo,
// cria o plugin pelo contrato IPluginSolucao, chama a operação e imprime a resposta.
//   mono gateway.exe URL OPERACAO [ARQUIVO]
using System;
using System.IO;
using System.Xml.Serialization;
using nfsecomum;
using nfsetipos;

namespace gateway
{
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("uso: mono gateway.exe URL OPERACAO [ARQUIVO]");
                return 1;
            }

            string url = args[0];
            IPluginSolucao plugin = new plugins.plugin_webiss();
            string resposta = "";
            string homologacao = "";

            // sem certificado: o serviço local é http
            switch (args[1])
            {
                case "Versao": plugin.Versao(ref resposta); break;
                case "RetornaURLs": plugin.RetornaURLs(ref resposta, ref homologacao); resposta += Environment.NewLine + homologacao; break;
                case "EnviarLoteRps": plugin.BeltaroEnviarLoteRps(Le<BeltaroEnviarLoteRpsEnvio>(args[2]), url, null, ref resposta); break;
                case "EnviarLoteRpsSincrono": plugin.BeltaroEnviarLoteRpsSincrono(Le<BeltaroEnviarLoteRpsEnvio>(args[2]), url, null, 5, 1, ref resposta); break;
                case "ConsultarLoteRps": plugin.BeltaroConsultarLoteRps(Le<BeltaroConsultarLoteRpsEnvio>(args[2]), url, null, ref resposta); break;
                case "ConsultarNfseRps": plugin.BeltaroConsultarNfseRps(Le<BeltaroConsultarNfseRpsEnvio>(args[2]), url, null, ref resposta); break;
                case "ConsultarNfse": plugin.BeltaroConsultarNfse(Le<BeltaroConsultarNfseEnvio>(args[2]), url, null, ref resposta); break;
                case "CancelarNfse": plugin.BeltaroCancelarNfse(Le<BeltaroCancelarNfseEnvio>(args[2]), url, null, ref resposta); break;
                default:
                    Console.Error.WriteLine("operação desconhecida: " + args[1]);
                    return 1;
            }

            Console.WriteLine(resposta);
            return 0;
        }

        private static T Le<T>(string arquivo)
        {
            using (StreamReader leitor = new StreamReader(arquivo))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(leitor);
            }
        }
    }
}
