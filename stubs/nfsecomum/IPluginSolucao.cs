// Substituto da biblioteca do gateway de NFS-e (nfsecomum), que carrega este plugin e não
// pode ser obtida: somente o contrato que o plugin implementa.
using System.Security.Cryptography.X509Certificates;
using nfsetipos;

namespace nfsecomum
{
    /// <summary>
    /// Contrato pelo qual o gateway cria e chama o plugin de cada solução de NFS-e
    /// </summary>
    public interface IPluginSolucao
    {
        void Versao(ref string versao);

        void RetornaURLs(ref string producao, ref string homologacao);

        void BeltaroEnviarLoteRps(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);

        void BeltaroEnviarLoteRpsSincrono(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta);

        void BeltaroConsultarLoteRps(BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);

        void BeltaroConsultarNfseRps(BeltaroConsultarNfseRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);

        void BeltaroConsultarNfse(BeltaroConsultarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta);

        void BeltaroCancelarNfse(BeltaroCancelarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
    }
}
