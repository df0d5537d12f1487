/*
 * Exercises the plugin_webiss rules for NFS-e numbers. retornaNumeroNfse shortens the provider's
 * number, and CarregaParamNumeroNotaPrefeitura reads a per-CNPJ flag. verificaNumeroNfse and
 * MontaCompNfse shorten numbers only when that flag is false for the CNPJ.
 */
using System;
using System.IO;
using plugins;
using Xunit;

namespace tests
{
    /// <summary>
    /// Regras do número da NFS-e: redução do número do provedor e o parâmetro
    /// numeroNotaPrefeitura do integrador_nfse.xml
    /// </summary>
    public class TestesNumeroNfse
    {
        /// <summary>
        /// CNPJ whose numeroNotaPrefeitura flag reads false, so provider numbers are shortened;
        /// TestesServico also uses it.
        /// </summary>
        public const string CNPJ_N = "11222333000181";
        /// <summary>
        /// CNPJ whose flag reads true, so provider numbers pass through whole.
        /// </summary>
        public const string CNPJ_S = "44555666000172";

        public TestesNumeroNfse()
        {
            // Makes relative file paths resolve against the test output folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }

        [Theory]
        [InlineData("201900000123456", "123456")]
        [InlineData("202612340000001", "1")]
        [InlineData("123", "123")]
        [InlineData("X123", "123")]
        [InlineData("", "0")]
        public void RetornaNumeroNfseReduzONumeroDoProvedor(string numero, string esperado)
        {
            // 201900000123456 gives 123456 and 202612340000001 gives 1, a leading X is dropped,
            // and an empty string yields 0 rather than an empty result.
            Assert.Equal(esperado, plugin_webiss.retornaNumeroNfse(numero));
        }

        [Fact]
        public void NumeroNotaPrefeituraSomenteComS()
        {
            Assert.True(plugin_webiss.CarregaParamNumeroNotaPrefeitura(CNPJ_S));
            Assert.False(plugin_webiss.CarregaParamNumeroNotaPrefeitura(CNPJ_N));
            // A CNPJ absent from the configuration also reads false, so shortening is the default.
            Assert.False(plugin_webiss.CarregaParamNumeroNotaPrefeitura("99999999000199"));
        }

        [Theory]
        [InlineData(CNPJ_N, "<r><Numero>7</Numero></r>")]
        [InlineData(CNPJ_S, "<r><Numero>202600000000007</Numero></r>")]
        public void VerificaNumeroNfseSegueOParametro(string cnpj, string esperado)
        {
            // The same number 202600000000007 becomes 7 under CNPJ_N and stays whole under CNPJ_S.
            Assert.Equal(esperado, new plugin_webiss().verificaNumeroNfse("<r><Numero>202600000000007</Numero></r>", cnpj));
        }

        [Theory]
        [InlineData(CNPJ_N, "7", "3")]
        [InlineData(CNPJ_S, "202600000000007", "202600000000003")]
        public void MontaCompNfseDaRespostaDoProvedor(string cnpj, string numero, string substituida)
        {
            string resp = "<ConsultarNfseRpsResposta xmlns=\"http://www.abrasf.org.br/nfse\"><CompNfse><Nfse><InfNfse Id=\"n1\">" +
                "<Numero>202600000000007</Numero><CodigoVerificacao>AB12CD</CodigoVerificacao><DataEmissao>2026-12-13T10:15</DataEmissao>" +
                "<IdentificacaoRps><Numero>15</Numero><Serie>A</Serie><Tipo>1</Tipo></IdentificacaoRps><DataEmissaoRps>2026-12-10</DataEmissaoRps>" +
                "<OptanteSimplesNacional>2</OptanteSimplesNacional><NfseSubstituida>202600000000003</NfseSubstituida>" +
                "</InfNfse></Nfse></CompNfse></ConsultarNfseRpsResposta>";

            // The expected output shows MontaCompNfse rebuilding the note. It adds versao 2.00,
            // drops the Id attribute, moves NfseSubstituida after DataEmissao and shortens it like
            // Numero, and pads times to seconds. It also turns DataEmissaoRps into the Rps
            // DataEmissao with Status 1 and reuses it as Competencia.
            string comp = plugin_webiss.MontaCompNfse(resp, cnpj);

            Assert.StartsWith("<CompNfse><Nfse versao=\"2.00\"><InfNfse><Numero>" + numero + "</Numero><CodigoVerificacao>AB12CD</CodigoVerificacao>" +
                "<DataEmissao>2026-12-13T10:15:00</DataEmissao><NfseSubstituida>" + substituida + "</NfseSubstituida>", comp);
            Assert.Contains("<IdentificacaoRps><Numero>15</Numero><Serie>A</Serie><Tipo>1</Tipo></IdentificacaoRps>" +
                "<DataEmissao>2026-12-10T00:00:00</DataEmissao><Status>1</Status></Rps><Competencia>2026-12-10T00:00:00</Competencia>" +
                "<OptanteSimplesNacional>2</OptanteSimplesNacional>", comp);
        }
    }
}
