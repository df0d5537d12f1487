// Substituto da biblioteca do gateway de NFS-e (Funcoes): lê o configurador do integrador,
// integrador_nfse.xml no diretório corrente, o mesmo arquivo que o plugin lê.
using System.Xml;

namespace Funcoes
{
    public static class FunGenericas
    {
        /// <summary>
        /// Texto do elemento "nome" da empresa com o cnpj informado, ou vazio se não existir
        /// </summary>
        public static string BuscaComplementosConfigurador(string cnpj, string nome)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load("integrador_nfse.xml");

            foreach (XmlNode empresa in doc.DocumentElement.ChildNodes)
            {
                if (empresa["cnpj"] != null && empresa["cnpj"].InnerText.Equals(cnpj) && empresa[nome] != null)
                    return empresa[nome].InnerText;
            }

            return "";
        }

        /// <summary>
        /// Chave do configurador da empresa (o código do município), ou vazio
        /// </summary>
        public static string BuscaChaveConfigurador(string cnpj)
        {
            return BuscaComplementosConfigurador(cnpj, "chave");
        }
    }
}
