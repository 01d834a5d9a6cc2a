/*
 * Wraps each call to the remote API in one synchronous HttpWebRequest. A method first rewrites the
 * url with oUtils.EndPoint, then sends a GET or POST, often with gzip and a bearer token read from
 * oUtils.oUserControl. It reads the whole body and turns it into a model with Newtonsoft.Json. The
 * shared Utils supplies EndPoint and the token and receives timing lines. It also holds the
 * solicitud flag, which most methods set after a good exchange, and the intentos and MaxIntentos
 * counters that decide when failures are logged. Except in GetLastNumber and Animalito, errors are
 * caught and a default model is returned instead.
 */
using Aplicativo.Code;
using Aplicativo.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace Aplicativo
{
    /// <summary>
    /// Each instance owns its usuario field and its LogsModel. The Utils it works with may be its
    /// own or one shared with the caller, depending on the constructor.
    /// </summary>
    public class RootObjectDAO
    {
        /// <summary>
        /// Holds the last user built by LogueoFromJson or GetUserFromJson. Only the constructors
        /// set it to null. After one successful call, a later failed call on the same instance
        /// returns the earlier user rather than null.
        /// </summary>
        private UserControl usuario;
        /// <summary>
        /// Supplies EndPoint, the bearer token through oUserControl, the retry counters intentos
        /// and MaxIntentos, and the solicitud flag. It also receives the timing lines
        /// (EscribirTiempos) and log lines (EscribirLog).
        /// </summary>
        private Utils oUtils;
        /// <summary>
        /// Stores caught exceptions through save. Each entry is tagged with a label that names
        /// either the exception type or the calling method.
        /// </summary>
        private LogsModel logs;

        /// <summary>
        /// Builds a private Utils. Whatever this class writes to it, such as solicitud, stays on
        /// that instance and is read back only through this object.
        /// </summary>
        public RootObjectDAO()
        {
            // Every method reads EndPoint and most read oUserControl from this object. They must
            // hold usable values before the first request.
            this.oUtils = new Utils();
            this.usuario = null;
            this.logs = new LogsModel();
        }

        /// <summary>
        /// Shares the caller's Utils, so both sides read and write the same solicitud, counters,
        /// EndPoint and token. If null is passed, every method later throws NullReferenceException
        /// to its caller at the url rewrite, because that line runs outside the try.
        /// </summary>
        public RootObjectDAO(Utils oUtils)
        {
            this.oUtils = oUtils;
            this.usuario = null;
            this.logs = new LogsModel();
        }

        /// <summary>
        /// Posts parametros as a form body and copies the nested JSON reply (token, version,
        /// currencies) onto the flat UserControl kept in usuario. When the server answers with an
        /// error status and a JSON body, code receives that body's message field; in every other
        /// case code keeps the value it was passed. The result is null on failure only if no
        /// earlier call on this instance succeeded.
        /// </summary>
        public UserControl LogueoFromJson(string url, string parametros, ref string code)
        {
            // Replaces every occurrence of "https:", not just a leading scheme; a url without it
            // is sent unchanged. Because this runs before the try, a null url throws
            // ArgumentNullException straight to the caller.
            url = url.Replace("https:", this.oUtils.EndPoint);

            try
            {
                // Solicitar datos a la URL
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                // Asks for gzip explicitly. The AutomaticDecompression set below makes the
                // response stream yield the already decompressed bytes, so the reader never sees
                // compressed data.
                oWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                // If the server issues an authentication challenge, the credentials of the current
                // Windows security context are offered.
                oWebRequest.Credentials = CredentialCache.DefaultCredentials;
                oWebRequest.Method = "POST";
                string datosDecoficados = parametros;
                // Uses Encoding.Default, whereas the other POST methods use UTF8, so characters
                // outside ASCII in parametros are encoded with the platform's default encoding.
                // ContentLength takes the byte count, which for such characters can differ from
                // the string length.
                byte[] btDatos = Encoding.Default.GetBytes(datosDecoficados); // Adaptarla al formato del endpoint
                oWebRequest.ContentType = "application/x-www-form-urlencoded";
                oWebRequest.Accept = "application/json";
                // ContentLength and the headers must be set before GetRequestStream, because
                // HttpWebRequest throws InvalidOperationException if they are changed once the
                // stream is open. The Write below must supply exactly this many bytes.
                oWebRequest.ContentLength = btDatos.Length;
                oWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);

                // The stopwatch brackets only the GetRequestStream call, which is where the
                // connection to the server is opened.
                System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
                timer.Start();

                Stream datosAEnviar = oWebRequest.GetRequestStream();
                
                timer.Stop();
                TimeSpan timeTaken = timer.Elapsed;

                // Closing the request stream completes the body. GetResponse then waits for the
                // server's reply.
                datosAEnviar.Write(btDatos, 0, btDatos.Length);
                datosAEnviar.Close();

                // Leer la respuesta
                HttpWebResponse responseWeb = (HttpWebResponse)oWebRequest.GetResponse();
                // Reached only on a success status. GetResponse throws WebException for error
                // status codes, and the WebException branch below reads those.
                datosAEnviar = responseWeb.GetResponseStream();
                StreamReader reader = new StreamReader(datosAEnviar);
                // ReadToEnd loads the whole reply into memory before parsing. The reader, the
                // stream and the response are then closed so the connection can be reused.
                string responserReader = reader.ReadToEnd();
                reader.Close();
                datosAEnviar.Close();
                responseWeb.Close();

                // Convertir el JSON recibido.
                UserControl_v2 objU = JsonConvert.DeserializeObject<UserControl_v2>(responserReader);
                // usuario is replaced before any field is copied. If a later step throws, for
                // example on an absent token object or an empty currency collection, the field
                // keeps this partly filled object and the method returns it, with solicitud left
                // unset.
                this.usuario = new UserControl();
                // DeserializeObject returns null for a body that is just the JSON literal null.
                // This line then throws NullReferenceException, which the generic branch handles.
                this.usuario.username = objU.username;
                this.usuario.name = objU.name;
                this.usuario.message = objU.message;
                this.usuario.enable = objU.enable;
                // The token fields come from a nested object. A reply without "token" leaves
                // objU.token null, and the NullReferenceException it causes here is caught by the
                // generic branch.
                this.usuario.token_type = objU.token.type;
                this.usuario.token_expire = objU.token.expire;
                this.usuario.token = objU.token.token;
                // Only the desktop entry of the version block is kept.
                this.usuario.version = objU.version.desktop.version;

                this.usuario.moneda = new Moneda();
                // Only the first available currency is copied into moneda. An empty collection
                // throws an index exception, and a missing one throws NullReferenceException; both
                // go to the generic branch.
                this.usuario.moneda.id = objU.available_currencies[0].id;
                this.usuario.moneda.name = objU.available_currencies[0].name;
                this.usuario.moneda.siglas = objU.available_currencies[0].siglas;
                this.usuario.moneda.quota_min = objU.available_currencies[0].quota_min;
                this.usuario.moneda.quota_max = objU.available_currencies[0].quota_max;
                this.usuario.serverTime = objU.serverTime;
                // Set only after the reply has been read, parsed and fully copied.
                this.oUtils.solicitud = true;
            }

            catch (JsonException ex)
            {
                // Malformed JSON is logged and shown to the user on every attempt, whatever the
                // value of intentos.
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            catch (WebException web)
            {
                // GetResponse raises WebException both for error status codes and for failures
                // that never produced a reply, such as a timeout or an unreachable host. Only the
                // first kind carries a Response. In the second kind, code stays as it was and
                // nothing is logged.
                if (web.Response != null)
                {
                    string resp;
                    // The error body is read completely and the response closed, which releases
                    // the connection before the body is parsed.
                    using (var errorReader = new StreamReader(web.Response.GetResponseStream()))
                        resp = errorReader.ReadToEnd();
                    web.Response.Close();
                    // A body that is not JSON, such as an HTML error page, leaves code unchanged.
                    try
                    {
                        // A body that parses sets code to its message. A body of the JSON literal
                        // null makes m null and leaves code as it was.
                        mensaje m = JsonConvert.DeserializeObject<mensaje>(resp);
                        if (m != null)
                            code = m.message;
                    }
                    catch (JsonException) { }
                }
            }
            // Otros errores
            catch (Exception ex)
            {
                // Any other failure is logged only when intentos equals MaxIntentos. With
                // MaxIntentos 3, calls made while intentos is 1 or 2 fail silently and return
                // whatever usuario holds.
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "LogueoFromJson", this.oUtils);
                }
            }

            // Devolver
            return this.usuario;
        }

        /// <summary>
        /// Fetches a user with a plain GET, without token or gzip, and deserializes the body
        /// straight into UserControl, storing it in usuario. On failure the previous usuario is
        /// returned.
        /// </summary>
        public UserControl GetUserFromJson(string url)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            try
            {
                // Solicitar datos a la URL
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Method = "GET";
                // A GET carries no body here, so this only adds a Content-Type header.
                oWebRequest.ContentType = "application/x-www-form-urlencoded";

                // Leer la respuesta
                HttpWebResponse responseWeb = (HttpWebResponse)oWebRequest.GetResponse();
                Stream responseStream = responseWeb.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                string responserReader = reader.ReadToEnd();
                reader.Close();
                responseStream.Close();
                responseWeb.Close();

                // Convertir el JSON recibido.
                this.usuario = JsonConvert.DeserializeObject<UserControl>(responserReader);
                this.oUtils.solicitud = true;
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                // Generic failures are logged only on the final attempt. These include the
                // WebException raised for HTTP error codes, since this method has no separate
                // branch for it.
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "GetUserFromJson", this.oUtils);
                }
            }

            // Devolver
            return this.usuario;
        }


        /// <summary>
        /// Posts parametros as UTF-8 form data and returns the reply text unparsed, leaving JSON
        /// handling to the caller. The empty string comes back both when any step fails and when
        /// the server sends an empty body.
        /// </summary>
        public String GetListFromJson(string url, string parametros)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            String strContestada = "";
            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Method = WebRequestMethods.Http.Post;
                string datosDecoficados = parametros;
                // ContentLength counts UTF-8 bytes, not characters. For example, "a=ñ" is 3
                // characters but 4 bytes.
                byte[] btDatos = Encoding.UTF8.GetBytes(datosDecoficados); // Adaptarla al formato del endpoint
                oWebRequest.ContentType = "application/x-www-form-urlencoded";
                oWebRequest.ContentLength = btDatos.Length;
                Stream stPost = oWebRequest.GetRequestStream();
                stPost.Write(btDatos, 0, btDatos.Length);
                stPost.Close();

                // Response de los datos
                HttpWebResponse objResponse = (HttpWebResponse)oWebRequest.GetResponse();
                using (var objSR = new StreamReader(objResponse.GetResponseStream()))
                {
                    // Lines are joined without their line breaks, so a reply of "{", "a":1, "}" on
                    // three lines comes back as {"a":1}. JSON ignores whitespace between tokens,
                    // so a later parse gives the same result.
                    while (!objSR.EndOfStream)
                    {
                        strContestada += objSR.ReadLine();
                    }
                }
                // Set only after the body has been read to the end.
                this.oUtils.solicitud = true;
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                // Only the final attempt is logged; this covers HTTP error codes as well as
                // connection failures.
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "GetListFromJson", this.oUtils);
                }
            }

            // Devolver
            return strContestada;
        }

        /// <summary>
        /// Ticket list. A failure returns an empty RootTicketList; a JSON null body returns null.
        /// </summary>
        public RootTicketList GetTicketList(string url)
        {
            // Same EndPoint rewrite as the other methods. This one runs before the token lookup,
            // which happens inside the try.
            url = url.Replace("https:", this.oUtils.EndPoint);
            RootTicketList oLista = new RootTicketList();

            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oWebRequest.Method = "GET";
                oWebRequest.PreAuthenticate = true;
                oWebRequest.ContentType = "application/json";
                oWebRequest.Accept = "application/json";
                // The token is read from oUtils.oUserControl. If that is null,
                // NullReferenceException is thrown here before any network traffic, and the
                // generic branch handles it under the intentos rule.
                oWebRequest.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);

                // Response de los datos
                HttpWebResponse responseWeb = (HttpWebResponse)oWebRequest.GetResponse();
                Stream responseStream = responseWeb.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                string responseJsonTicket = reader.ReadToEnd();
                reader.Close();
                responseStream.Close();
                responseWeb.Close();

                // Convertir el JSON de los tickets en una lista de tickets.
                oLista = JsonConvert.DeserializeObject<RootTicketList>(responseJsonTicket, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                // The NullValueHandling.Ignore setting above skips JSON properties whose value is
                // null. The model properties therefore keep the defaults of their types instead of
                // being set to null.
                this.oUtils.solicitud = true;
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                // As elsewhere, failures before the final attempt leave no trace and return the
                // empty RootTicketList.
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "GetTicketList", this.oUtils);
                }
            }

            // Devolver
            return oLista;
        }

        /// <summary>
        /// Uses the same GET-with-token pattern as GetTicketList but without gzip. It returns an
        /// empty TicketDetails on failure, or null when the body is the JSON literal null.
        /// </summary>
        public TicketDetails GetDetalleList(string url)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);
            // Built in advance so that every failure path still returns a non-null object.
            TicketDetails detailTicket = new TicketDetails();
            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Method = "GET";
                oWebRequest.ContentType = "application/json";
                oWebRequest.Accept = "application/json";
                oWebRequest.PreAuthenticate = true;
                oWebRequest.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);

                // Response de los datos
                HttpWebResponse responseWeb = (HttpWebResponse)oWebRequest.GetResponse();
                Stream responseStream = responseWeb.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                string responseJsonTicket = reader.ReadToEnd();
                reader.Close();
                responseStream.Close();
                responseWeb.Close();

                // Convertir el JSON de los tickets en detalle de tickets.
                detailTicket = JsonConvert.DeserializeObject<TicketDetails>(responseJsonTicket, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                this.oUtils.solicitud = true;
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                // A 401 for an expired token arrives here as WebException. Before the final
                // attempt it is neither logged nor shown, and the caller gets the empty
                // TicketDetails.
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "GetDetalleList", this.oUtils);
                }
            }

            // Devolver
            return detailTicket;
        }

        /// <summary>
        /// Has no try block. WebException from GetResponse, IOException from the read and
        /// JsonException from parsing all reach the caller, and when that happens solicitud is left
        /// untouched.
        /// </summary>
        public LastNumber GetLastNumber(string url)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            // On success this instance is replaced by the parsed reply; when an exception escapes,
            // it is never returned.
            LastNumber oLast = new LastNumber();
            // Request para obtener los datos
            HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
            oWebRequest.Method = "GET";
            oWebRequest.ContentType = "application/x-www-form-urlencoded";

            // Leer la respuesta
            HttpWebResponse responseWeb = (HttpWebResponse)oWebRequest.GetResponse();
            Stream responseStream = responseWeb.GetResponseStream();
            StreamReader reader = new StreamReader(responseStream);
            string responserReader = reader.ReadToEnd();
            reader.Close();
            responseStream.Close();
            responseWeb.Close();

            // Convertir el JSON recibido.
            oLast = JsonConvert.DeserializeObject<LastNumber>(responserReader);
            this.oUtils.solicitud = true;

            // Devolver
            return oLast;
        }

        /// <summary>
        /// Posts data as a JSON body with the token and parses the reply into MensajeAnulacion.
        /// Every failure is logged at once, without the intentos check, and yields the empty
        /// MensajeAnulacion. A successful exchange here does not set oUtils.solicitud.
        /// </summary>
        public MensajeAnulacion Ticket2DeleteOrPay(string url, string data)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            MensajeAnulacion mAnulacion = new MensajeAnulacion();
            String strContestada = "";
            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oWebRequest.Method = WebRequestMethods.Http.Post;
                string datosDecoficados = data;
                byte[] btDatos = Encoding.UTF8.GetBytes(datosDecoficados); // Adaptarla al formato del endpoint
                // data must already be JSON text; it is sent exactly as given, encoded in UTF-8.
                oWebRequest.ContentType = "application/json";
                oWebRequest.Accept = "application/json";
                oWebRequest.ContentLength = btDatos.Length;

                oWebRequest.PreAuthenticate = true;
                oWebRequest.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);

                Stream stPost = oWebRequest.GetRequestStream();
                stPost.Write(btDatos, 0, btDatos.Length);
                stPost.Close();

                // Response de los datos
                HttpWebResponse objResponse = (HttpWebResponse)oWebRequest.GetResponse();
                using (var streamReader = new StreamReader(objResponse.GetResponseStream()))
                {
                    // Uses the same line-joining read as GetListFromJson; this does not change the
                    // meaning of a JSON body. An empty body deserializes to null, and that null is
                    // what the method returns.
                    while (!streamReader.EndOfStream)
                    {
                        strContestada += streamReader.ReadLine();
                    }
                }

                mAnulacion = JsonConvert.DeserializeObject<MensajeAnulacion>(strContestada);
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            catch (WebException ex)
            {
                // The error response is closed to release the connection. Response is null for
                // failures that never received a reply, which is why the ?. operator is used.
                ex.Response?.Close();
                logs.save(ex.Message, ex.StackTrace, "WebException", this.oUtils);
            }
            // Otros errores
            catch (Exception ex)
            {
                // Failures that are neither network nor JSON errors, such as a null token, are
                // logged on every call.
                logs.save(ex.Message, ex.StackTrace, "Ticket2DeleteOrPay", this.oUtils);
            }


            // Devolver
            return mAnulacion;
        }

        /// <summary>
        /// Sends the same JSON POST with the token as Ticket2DeleteOrPay. It differs in reading the
        /// body with ReadToEnd, setting solicitud on success, and handling generic failures by the
        /// intentos rule.
        /// </summary>
        public MensajeAnulacion GetMessageAnull(string url, string parametros)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            MensajeAnulacion mAnulacion = new MensajeAnulacion();
            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oWebRequest.Method = WebRequestMethods.Http.Post;
                string datosDecoficados = parametros;
                byte[] btDatos = Encoding.UTF8.GetBytes(datosDecoficados); // Adaptarla al formato del endpoint
                oWebRequest.ContentType = "application/json";
                oWebRequest.Accept = "application/json";
                oWebRequest.ContentLength = btDatos.Length;
                oWebRequest.PreAuthenticate = true;
                oWebRequest.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);

                Stream stPost = oWebRequest.GetRequestStream();
                stPost.Write(btDatos, 0, btDatos.Length);
                stPost.Close();

                // Response de los datos
                HttpWebResponse responseWeb = (HttpWebResponse)oWebRequest.GetResponse();
                Stream responseStream = responseWeb.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                string responserReader = reader.ReadToEnd();
                reader.Close();
                responseStream.Close();
                responseWeb.Close();

                mAnulacion = JsonConvert.DeserializeObject<MensajeAnulacion>(responserReader);
                this.oUtils.solicitud = true;
            }
            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                // A WebException for an error status also ends up in this branch.
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "GetMessageAnull", this.oUtils);
                    // Only on the final attempt does this path also show a message box, so earlier
                    // failures stay invisible to the user.
                    MessageBox.Show("Ocurrió un error durante la solicitud de datos");
                }
            }

            // Devolver
            return mAnulacion;
        }

        /// <summary>
        /// Posts form-encoded parametros without a token or gzip and parses the reply as
        /// MensajeAnulacion. An empty reply body deserializes to null, and that null is returned.
        /// </summary>
        public MensajeAnulacion GetMessagePay(string url, string parametros)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            MensajeAnulacion mAnulacion = new MensajeAnulacion();
            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Method = WebRequestMethods.Http.Post;
                string datosDecoficados = parametros;
                byte[] btDatos = Encoding.UTF8.GetBytes(datosDecoficados); // Adaptarla al formato del endpoint
                oWebRequest.ContentType = "application/x-www-form-urlencoded";
                oWebRequest.ContentLength = btDatos.Length;
                Stream stPost = oWebRequest.GetRequestStream();
                stPost.Write(btDatos, 0, btDatos.Length);
                stPost.Close();

                // Response de los datos
                HttpWebResponse objResponse = (HttpWebResponse)oWebRequest.GetResponse();
                Stream responseStream = objResponse.GetResponseStream();
                string strContestada = "";
                using (var streamReader = new StreamReader(responseStream))
                {
                    while (!streamReader.EndOfStream)
                        strContestada += streamReader.ReadLine();
                }

                mAnulacion = JsonConvert.DeserializeObject<MensajeAnulacion>(strContestada);
                // Set only after both reading and parsing succeeded.
                this.oUtils.solicitud = true;
            }
            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "GetMessagePay", this.oUtils);
                }
            }

            // Devolver
            return mAnulacion;
        }

        /// <summary>
        /// GETs the draw data as an Operadora with the token and records the server response time
        /// through oUtils.EscribirTiempos. Every failure is logged immediately, and the empty
        /// Operadora is returned.
        /// </summary>
        public Operadora Sorteo(string url)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            // Inicializo la operadora
            Operadora loterias = new Operadora();
            // Starts before the request is built and stops once the response headers arrive. The
            // measured time therefore includes connecting and the server's own work, but not
            // downloading or parsing the body.
            System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
            timer.Start();

            try
            {

                // Request
                HttpWebRequest oSorteos = (HttpWebRequest)WebRequest.Create(url);
                oSorteos.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oSorteos.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oSorteos.Method = WebRequestMethods.Http.Get;
                oSorteos.ContentType = "application/json";
                oSorteos.Accept = "application/json";
                oSorteos.PreAuthenticate = true;
                // The scheme is written in lowercase here; HTTP matches the authentication scheme
                // name without regard to case.
                oSorteos.Headers.Add("Authorization", "bearer " + this.oUtils.oUserControl.token);

                // Response
                HttpWebResponse responseLoto = (HttpWebResponse)oSorteos.GetResponse();
                Stream responseStreamLoto = responseLoto.GetResponseStream();
                StreamReader readerLoto = new StreamReader(responseStreamLoto);

                timer.Stop();
                TimeSpan timeTaken = timer.Elapsed;
                string responseJson = readerLoto.ReadToEnd();
                readerLoto.Close();
                responseStreamLoto.Close();
                responseLoto.Close();

                // Convierto la respuesta JSON en una operadora
                loterias = JsonConvert.DeserializeObject<Operadora>(responseJson);
                this.oUtils.solicitud = true;
                // AQUI ESCRIBO EL TIEMPO
                oUtils.EscribirTiempos("-----------------------------------" + DateTime.Now.ToString() + "-----------------------------------");
                oUtils.EscribirTiempos("OBTENER SORTEOS -> Tiempo en llegar la respuesta: " + timeTaken.TotalSeconds.ToString());
                oUtils.EscribirTiempos("------------------------------------------------------------------------------------------");
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            catch (WebException ex)
            {
                // Connection failures and HTTP error codes end up here as WebException. They are
                // logged without any timing entry.
                ex.Response?.Close();
                logs.save(ex.Message, ex.StackTrace, "WebException", this.oUtils);
            }
            // Otros errores
            catch (Exception ex)
            {
                // Covers the remaining exception types, such as a null token. Its timing is
                // written in milliseconds, unlike the seconds used on the success path, so 1.25 s
                // appears as 1250.
                timer.Stop();
                TimeSpan timeTaken = timer.Elapsed;
                oUtils.EscribirTiempos("-----------------------------------" + DateTime.Now.ToString() + "-----------------------------------");
                oUtils.EscribirTiempos("OBTENER SORTEOS -> ERROR EN CONEXION A INTERNET: " + timeTaken.TotalMilliseconds.ToString());
                oUtils.EscribirTiempos("------------------------------------------------------------------------------------------");
                logs.save(ex.Message, ex.StackTrace, "Sorteo", this.oUtils);
            }

            // Devuelvo la operadora convertida
            return loterias;
        }

        /// <summary>
        /// A plain GET without token, gzip or try block. Network, read and JSON errors all reach
        /// the caller, and solicitud is set only after a successful parse.
        /// </summary>
        public ListAnimalito Animalito(string url)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            // Inicializo la lista de animalitos
            ListAnimalito animalitos = new ListAnimalito();

            // Request
            HttpWebRequest oSorteos = (HttpWebRequest)WebRequest.Create(url);
            oSorteos.Method = "GET";
            // The request has no body, so this only sets a header.
            oSorteos.ContentType = "application/x-www-form-urlencoded";

            // Response
            HttpWebResponse responseloto = (HttpWebResponse)oSorteos.GetResponse();
            Stream responseStreamLoto = responseloto.GetResponseStream();
            StreamReader readerLoto = new StreamReader(responseStreamLoto);
            string rponseJson = readerLoto.ReadToEnd();
            readerLoto.Close();
            responseStreamLoto.Close();
            responseloto.Close();

            // Convierto la respuesta JSON en una lista de animalitos
            animalitos = JsonConvert.DeserializeObject<ListAnimalito>(rponseJson);
            this.oUtils.solicitud = true;

            // Devuelvo la lista convertida
            return animalitos;
        }

        /// <summary>
        /// Posts the play in parametros, already in JSON form, with the token, parses the resulting
        /// Tickets and writes the response time under the IMPRIMIR JUGADA label. Every failure is
        /// logged at once, and JSON errors also show a message box.
        /// </summary>
        public Tickets GenerarTicketOL(string url, string parametros)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            string strContestada = "";
            Tickets oTicket = new Tickets();
            // As in Sorteo, timing starts before the request object is built and stops when the
            // response headers arrive, before the body is read.
            System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
            timer.Start();
            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oWebRequest.Method = WebRequestMethods.Http.Post;
                string datosDecoficados = parametros;
                byte[] btDatos = Encoding.UTF8.GetBytes(datosDecoficados); // Adaptarla al formato del endpoint
                oWebRequest.ContentType = "application/json";
                oWebRequest.Accept = "application/json";
                oWebRequest.ContentLength = btDatos.Length;
                oWebRequest.PreAuthenticate = true;
                oWebRequest.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);

                Stream stPost = oWebRequest.GetRequestStream();
               
                stPost.Write(btDatos, 0, btDatos.Length);
                stPost.Close();

                // Response de los datos
                HttpWebResponse objResponse = (HttpWebResponse)oWebRequest.GetResponse();
                Stream responseStream = objResponse.GetResponseStream();
               
                timer.Stop();
                TimeSpan timeTaken = timer.Elapsed;
                using (var streamReader = new StreamReader(responseStream))
                {
                    while (!streamReader.EndOfStream)
                        strContestada += streamReader.ReadLine();
                }

                // Null JSON values are skipped, so any initializers of the Tickets properties
                // survive in the returned object. A successful call here does not set solicitud.
                oTicket = JsonConvert.DeserializeObject<Tickets>(strContestada, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

                // AQUI ESCRIBO EL TIEMPO
                oUtils.EscribirTiempos("-----------------------------------" + DateTime.Now.ToString() + "-----------------------------------");
                oUtils.EscribirTiempos("IMPRIMIR JUGADA -> Tiempo en llegar la respuesta: " + timeTaken.TotalSeconds.ToString());
                oUtils.EscribirTiempos("------------------------------------------------------------------------------------------");
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la generar el ticket");
            }
            catch (WebException ex)
            {
                // Network and HTTP failures are logged without a timing line and return the empty
                // Tickets.
                ex.Response?.Close();
                logs.save(ex.Message, ex.StackTrace, "WebException", this.oUtils);
            }
            // Otros errores
            catch (Exception ex)
            {
                // Timing for the remaining exception types is written in milliseconds, whereas
                // success is written in seconds.
                timer.Stop();
                TimeSpan timeTaken = timer.Elapsed;
                oUtils.EscribirTiempos("-----------------------------------" + DateTime.Now.ToString() + "-----------------------------------");
                oUtils.EscribirTiempos("IMPRIMIR JUGADA -> ERROR EN CONEXION A INTERNET: " + timeTaken.TotalMilliseconds.ToString());
                oUtils.EscribirTiempos("------------------------------------------------------------------------------------------");
                logs.save(ex.Message, ex.StackTrace, "GenerarTicketOL", this.oUtils);
            }

            // Devolver
            return oTicket;
        }

        /// <summary>
        /// Posts parametros as JSON with the token and parses RootValidarJugada. Besides the
        /// round-trip time it writes the server-reported tiempo_ejecucion and the size of the body
        /// sent, all under the MONTAR JUGADA label.
        /// </summary>
        public RootValidarJugada PreValidarJugadas(string url, string parametros)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            RootValidarJugada oTicket = new RootValidarJugada();
            // The stopwatch is created but not started here; it is started just before the request
            // stream is opened.
            System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oWebRequest.Method = WebRequestMethods.Http.Post;
                string datosDecoficados = parametros;
                byte[] btDatos = Encoding.UTF8.GetBytes(datosDecoficados); // Adaptarla al formato del endpoint
                oWebRequest.ContentType = "application/json";
                oWebRequest.Accept = "application/json";
                oWebRequest.ContentLength = btDatos.Length;

                oWebRequest.PreAuthenticate = true;
                oWebRequest.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);
                oWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);

                // Unlike in Sorteo and GenerarTicketOL, the stopwatch starts only after the
                // request is configured, so setup time is excluded.
                timer.Start();
                Stream stPost = oWebRequest.GetRequestStream();
               

                stPost.Write(btDatos, 0, btDatos.Length);
                stPost.Close();
                

                // Response de los datos
                HttpWebResponse objResponse = (HttpWebResponse)oWebRequest.GetResponse();
                Stream responseStream = objResponse.GetResponseStream();
            
                timer.Stop();
                TimeSpan timeTaken = timer.Elapsed;
                StreamReader reader = new StreamReader(responseStream);
                string responseJsonTicket = reader.ReadToEnd();
                reader.Close();
                stPost.Close();
                objResponse.Close();

                oTicket = JsonConvert.DeserializeObject<RootValidarJugada>(responseJsonTicket);

                // AQUI ESCRIBO EL TIEMPO
                oUtils.EscribirTiempos("-----------------------------------" + DateTime.Now.ToString() + "-----------------------------------");
                oUtils.EscribirTiempos("MONTAR JUGADA -> Tiempo en llegar la respuesta: " + timeTaken.TotalSeconds.ToString());
                // tiempo_ejecucion is read from the parsed reply. If the body was the JSON literal
                // null, oTicket is null at this point; the NullReferenceException goes to the
                // generic branch, and the method then returns null.
                oUtils.EscribirTiempos("MONTAR JUGADA -> Tiempo de ejecucion en server: " + oTicket.tiempo_ejecucion.ToString());
                // ContentLength still holds the UTF-8 byte count set before sending, so this line
                // records the size of the request body, not the reply.
                oUtils.EscribirTiempos("MONTAR JUGADA -> Tamano del paquete de datos transmitidos: " + oWebRequest.ContentLength.ToString());
                oUtils.EscribirTiempos("------------------------------------------------------------------------------------------");
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                logs.save(ex.Message, ex.StackTrace, "WebException", this.oUtils);
            }
            // Otros errores
            catch (Exception ex)
            {
                // Calling Stop on an already stopped stopwatch changes nothing, so a failure after
                // the reply reports the time up to the reply. A null token fails before Start, so
                // 0 is written.
                timer.Stop();
                TimeSpan timeTaken = timer.Elapsed;
                oUtils.EscribirTiempos("-----------------------------------" + DateTime.Now.ToString() + "-----------------------------------");
                oUtils.EscribirTiempos("MONTAR JUGADA -> ERROR EN CONEXION A INTERNET: " + timeTaken.TotalMilliseconds.ToString());
                oUtils.EscribirTiempos("------------------------------------------------------------------------------------------");
                logs.save(ex.Message, ex.StackTrace, "PreValidarJugadas", this.oUtils);
            }
            // Devolver
            return oTicket;
        }

        /// <summary>
        /// Posts form-encoded parametros without token or gzip and parses TicketSem. On
        /// WebException the returned TicketSem has error set to "1"; other failures return it
        /// without touching error. No path sets solicitud.
        /// </summary>
        public TicketSem GenerarTicketSem(string url, string parametros)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            string strContestada = "";
            TicketSem oTicket = new TicketSem();
            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Method = WebRequestMethods.Http.Post;
                string datosDecoficados = parametros;
                byte[] btDatos = Encoding.UTF8.GetBytes(datosDecoficados); // Adaptarla al formato del endpoint
                oWebRequest.ContentType = "application/x-www-form-urlencoded";
                oWebRequest.ContentLength = btDatos.Length;
                Stream stPost = oWebRequest.GetRequestStream();
                stPost.Write(btDatos, 0, btDatos.Length);
                stPost.Close();


                // Response de los datos
                HttpWebResponse objResponse = (HttpWebResponse)oWebRequest.GetResponse();
                using (var streamReader = new StreamReader(objResponse.GetResponseStream()))
                {
                    while (!streamReader.EndOfStream)
                        strContestada += streamReader.ReadLine();
                }

                oTicket = JsonConvert.DeserializeObject<TicketSem>(strContestada);
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                logs.save(ex.Message, ex.StackTrace, "WebException", this.oUtils);
                // Sets the marker on the still-empty TicketSem because parsing never ran. Network
                // and HTTP failures can therefore be told apart from the other failure paths by
                // this field.
                oTicket.error = "1";
            }
            // Otros errores
            catch (Exception ex)
            {
                // Logged on every call, regardless of intentos.
                logs.save(ex.Message, ex.StackTrace, "GenerarTicketSem", this.oUtils);
            }
            // Devolver
            return oTicket;
        }

        /// <summary>
        /// GETs the lottery list with the token and gzip and parses RootLoteryList. It returns the
        /// empty list object on failure, or null when the body is the JSON literal null.
        /// </summary>
        public RootLoteryList GetLoteryList(string url)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);
            RootLoteryList loteriaTicket = new RootLoteryList();
            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oWebRequest.Method = "GET";
                oWebRequest.ContentType = "application/json";
                oWebRequest.Accept = "application/json";
                oWebRequest.PreAuthenticate = true;
                oWebRequest.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);

                // Response de los datos
                HttpWebResponse responseWeb = (HttpWebResponse)oWebRequest.GetResponse();
                Stream responseStream = responseWeb.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                string responseJsonTicket = reader.ReadToEnd();
                reader.Close();
                responseStream.Close();
                responseWeb.Close();

                // Convertir el JSON recibido en la lista de loterías.
                loteriaTicket = JsonConvert.DeserializeObject<RootLoteryList>(responseJsonTicket);
                this.oUtils.solicitud = true;
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "GetLoteryList", this.oUtils);
                    // On the final attempt the error is also written through EscribirLog as four
                    // lines: a separator with the current time, the message, the stack trace and a
                    // closing separator.
                    this.oUtils.EscribirLog("-----------------------------------" + DateTime.Now.ToString() + "-----------------------------------");
                    this.oUtils.EscribirLog("Error: " + ex.Message);
                    this.oUtils.EscribirLog("Pila de llamadas: " + ex.StackTrace);
                    this.oUtils.EscribirLog("---------------------------------------------------------------------------------------------");
                }
            }

            // Devolver
            return loteriaTicket;
        }

        /// <summary>
        /// GETs per-draw sales with the token and gzip. It returns the empty VentasPorSorteo on
        /// failure, or null when the body is the JSON literal null.
        /// </summary>
        public VentasPorSorteo GetVentaSorteos(string url)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            // Inicializo las ventas por sorteo
            VentasPorSorteo ventasPorSorteo = new VentasPorSorteo();

            try
            {
                // Request
                HttpWebRequest oSorteos = (HttpWebRequest)WebRequest.Create(url);
                oSorteos.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oSorteos.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oSorteos.Method = "GET";
                oSorteos.ContentType = "application/json";
                oSorteos.Accept = "application/json";
                oSorteos.PreAuthenticate = true;
                oSorteos.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);

                // Response
                HttpWebResponse responseLoto = (HttpWebResponse)oSorteos.GetResponse();
                Stream responseStreamLoto = responseLoto.GetResponseStream();
                StreamReader readerLoto = new StreamReader(responseStreamLoto);
                string responseJson = readerLoto.ReadToEnd();
                readerLoto.Close();
                responseStreamLoto.Close();
                responseLoto.Close();

                // Convierto la respuesta JSON en ventas por sorteo
                ventasPorSorteo = JsonConvert.DeserializeObject<VentasPorSorteo>(responseJson);
                this.oUtils.solicitud = true;
            }
            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                // Only the final attempt is logged, and no message box is shown on this path.
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "GetVentaSorteos", this.oUtils);
                }
            }
            // Devuelvo las ventas convertidas
            return ventasPorSorteo;
        }

        /// <summary>
        /// Uses the same request shape as GetVentaSorteos but parses the reply into the RootVentas
        /// model.
        /// </summary>
        public RootVentas GetVenta(string url)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            // Inicializo las ventas
            RootVentas rootVentas = new RootVentas();

            try
            {
                // Request
                HttpWebRequest oSorteos = (HttpWebRequest)WebRequest.Create(url);
                oSorteos.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oSorteos.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oSorteos.Method = "GET";
                oSorteos.ContentType = "application/json";
                oSorteos.Accept = "application/json";
                oSorteos.PreAuthenticate = true;
                oSorteos.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);

                // Response
                HttpWebResponse responseLoto = (HttpWebResponse)oSorteos.GetResponse();
                Stream responseStreamLoto = responseLoto.GetResponseStream();
                StreamReader readerLoto = new StreamReader(responseStreamLoto);
                string responseJson = readerLoto.ReadToEnd();
                readerLoto.Close();
                responseStreamLoto.Close();
                responseLoto.Close();

                // Convierto la respuesta JSON en ventas
                rootVentas = JsonConvert.DeserializeObject<RootVentas>(responseJson);
                this.oUtils.solicitud = true;
            }
            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                // Earlier attempts fail silently and return the empty RootVentas.
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "GetVenta", this.oUtils);
                }
            }
            // Devuelvo las ventas convertidas
            return rootVentas;
        }



        public IFormatProvider culture { get; set; }




        /// <summary>
        /// Performs the same request and parsing as GetLoteryList and also returns RootLoteryList.
        /// On the final attempt, failures go only to logs.save, not to EscribirLog.
        /// </summary>
        public RootLoteryList GetTicketDuplicate(string url)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            RootLoteryList loteriaTicket = new RootLoteryList();
            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oWebRequest.Method = "GET";
                oWebRequest.ContentType = "application/json";
                oWebRequest.Accept = "application/json";
                oWebRequest.PreAuthenticate = true;
                oWebRequest.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);

                // Response de los datos
                HttpWebResponse responseWeb = (HttpWebResponse)oWebRequest.GetResponse();
                Stream responseStream = responseWeb.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                string responseJsonTicket = reader.ReadToEnd();
                reader.Close();
                responseStream.Close();
                responseWeb.Close();

                // Convertir el JSON recibido en la lista de loterías.
                loteriaTicket = JsonConvert.DeserializeObject<RootLoteryList>(responseJsonTicket);
                this.oUtils.solicitud = true;
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "GetTicketDuplicate", this.oUtils);
                }
            }

            // Devolver
            return loteriaTicket;
        }

        /// <summary>
        /// GETs with the token and gzip but sends no Accept or Content-Type header, and parses a
        /// JSON array into List&lt;ProductModel&gt;. It returns an empty list on failure or for a
        /// reply of [], and null for a body of the JSON literal null.
        /// </summary>
        public List<ProductModel> GetProductsList(string url)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            List<ProductModel> lista = new List<ProductModel>();
            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oWebRequest.Method = "GET";
                oWebRequest.PreAuthenticate = true;
                oWebRequest.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);

                // Response de los datos
                HttpWebResponse responseWeb = (HttpWebResponse)oWebRequest.GetResponse();
                Stream responseStream = responseWeb.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                string responseJsonTicket = reader.ReadToEnd();
                reader.Close();
                responseStream.Close();
                responseWeb.Close();

                // Convertir el JSON recibido en la lista de productos.
                lista = JsonConvert.DeserializeObject<List<ProductModel>>(responseJsonTicket);
                this.oUtils.solicitud = true;
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "GetProductsList", this.oUtils);
                }
            }

            // Devolver
            return lista;
        }

        /// <summary>
        /// Uses the same pattern as GetProductsList, parsing a JSON array into
        /// List&lt;CuadresModel&gt;. Failures and a reply of [] both return an empty list.
        /// </summary>
        public List<CuadresModel> GetCuadresPorProducto(string url)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            List<CuadresModel> lista = new List<CuadresModel>();
            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oWebRequest.Method = "GET";
                oWebRequest.PreAuthenticate = true;
                oWebRequest.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);

                // Response de los datos
                HttpWebResponse responseWeb = (HttpWebResponse)oWebRequest.GetResponse();
                Stream responseStream = responseWeb.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                string responseJsonTicket = reader.ReadToEnd();
                reader.Close();
                responseStream.Close();
                responseWeb.Close();

                // Convertir el JSON recibido en la lista de cuadres.
                lista = JsonConvert.DeserializeObject<List<CuadresModel>>(responseJsonTicket);
                this.oUtils.solicitud = true;
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "GetCuadresPorProducto", this.oUtils);
                }
            }

            // Devolver
            return lista;
        }

        /// <summary>
        /// Parses the reply as a single RepetirTicketModel. If that type is an object rather than a
        /// collection, a reply of [] fails to parse and takes the JsonException branch, which logs
        /// it and shows a message box.
        /// </summary>
        public RepetirTicketModel CopiarJugadas(string url)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            RepetirTicketModel ticket = new RepetirTicketModel();

            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oWebRequest.Method = "GET";
                oWebRequest.PreAuthenticate = true;
                oWebRequest.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);

                // Response de los datos
                HttpWebResponse responseWeb = (HttpWebResponse)oWebRequest.GetResponse();
                Stream responseStream = responseWeb.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                string responseJsonTicket = reader.ReadToEnd();
                reader.Close();
                responseStream.Close();
                responseWeb.Close();

                // Convertir el JSON recibido en el ticket a repetir.
                ticket = JsonConvert.DeserializeObject<RepetirTicketModel>(responseJsonTicket);
                this.oUtils.solicitud = true;
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "CopiarJugadas", this.oUtils);
                }
            }

            // Devolver
            return ticket;
        }

        /// <summary>
        /// A generic variant of CopiarJugadas that parses the reply into T. It returns default(T),
        /// which is null for reference types, both for a reply of exactly [] and for any failure.
        /// The return value alone therefore cannot distinguish the two.
        /// </summary>
        public T NewCopiarJugadas<T>(string url)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            try
            {

                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oWebRequest.Method = "GET";
                oWebRequest.PreAuthenticate = true;
                oWebRequest.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);

                // Response de los datos
                HttpWebResponse responseWeb = (HttpWebResponse)oWebRequest.GetResponse();
                Stream responseStream = responseWeb.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                string responseJsonTicket = reader.ReadToEnd();
                reader.Close();
                responseStream.Close();
                responseWeb.Close();

                // The test is an exact string match. "[]" is caught, but "[ ]" or "[]" followed by
                // a newline goes to the deserializer. When T is an object type, skipping this
                // reply avoids the JsonSerializationException that an empty array would raise.
                if (responseJsonTicket != "[]")
                {
                    // Convertir el JSON recibido en el tipo solicitado.
                    var ticket = JsonConvert.DeserializeObject<T>(responseJsonTicket);
                    this.oUtils.solicitud = true;

                    return ticket;
                }
                else
                {
                    // An empty array still counts as a successful exchange for solicitud.
                    this.oUtils.solicitud = true;
                    return default(T);
                }
            }
            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                // Generic failures are logged only when intentos equals MaxIntentos, as in the
                // other methods.
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                }
            }

            // Devolver
            return default(T);
        }

        /// <summary>
        /// GETs the notifications with the token and gzip and parses NotificacionesModel. It
        /// returns the empty model on failure.
        /// </summary>
        public NotificacionesModel CargarNotificaciones(string url)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            NotificacionesModel notificaciones = new NotificacionesModel();
            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oWebRequest.Method = "GET";
                oWebRequest.PreAuthenticate = true;
                oWebRequest.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);

                // Response de los datos
                HttpWebResponse responseWeb = (HttpWebResponse)oWebRequest.GetResponse();
                Stream responseStream = responseWeb.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                string responseJsonTicket = reader.ReadToEnd();
                reader.Close();
                responseStream.Close();
                responseWeb.Close();

                // Convertir el JSON recibido en notificaciones.
                notificaciones = JsonConvert.DeserializeObject<NotificacionesModel>(responseJsonTicket);
                this.oUtils.solicitud = true;
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "CargarNotificaciones", this.oUtils);
                }
            }

            // Devolver
            return notificaciones;
        }

        /// <summary>
        /// Sends a POST that carries only the token. No request body is written and no
        /// ContentLength is set. The reply is parsed as NotificacionesModel in the same way as
        /// CargarNotificaciones.
        /// </summary>
        public NotificacionesModel SawNotificaciones(string url)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            NotificacionesModel notificaciones = new NotificacionesModel();

            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oWebRequest.Method = "POST";
                oWebRequest.PreAuthenticate = true;
                oWebRequest.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);

                // Response de los datos
                HttpWebResponse responseWeb = (HttpWebResponse)oWebRequest.GetResponse();
                Stream responseStream = responseWeb.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                string responseJsonTicket = reader.ReadToEnd();
                reader.Close();
                responseStream.Close();
                responseWeb.Close();

                // Convertir el JSON recibido en notificaciones.
                notificaciones = JsonConvert.DeserializeObject<NotificacionesModel>(responseJsonTicket);
                this.oUtils.solicitud = true;
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "SawNotificaciones", this.oUtils);
                }
            }

            // Devolver
            return notificaciones;
        }

        /// <summary>
        /// Parses the reply as a JSON array of ResultListModel rather than the RootLoteryList
        /// wrapper used by GetLoteryList. It returns an empty list on failure.
        /// </summary>
        public List<ResultListModel> GetLoteryListNew(string url)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);
            List<ResultListModel> lestNueva = new List<ResultListModel>();
            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oWebRequest.Method = "GET";
                oWebRequest.ContentType = "application/json";
                oWebRequest.Accept = "application/json";
                oWebRequest.PreAuthenticate = true;
                oWebRequest.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);

                // Response de los datos
                HttpWebResponse responseWeb = (HttpWebResponse)oWebRequest.GetResponse();
                Stream responseStream = responseWeb.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                string responseJsonTicket = reader.ReadToEnd();
                reader.Close();
                responseStream.Close();
                responseWeb.Close();

                // Convertir el JSON recibido en la lista de resultados.
                lestNueva = JsonConvert.DeserializeObject<List<ResultListModel>>(responseJsonTicket);
                this.oUtils.solicitud = true;
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "GetLoteryListNew", this.oUtils);
                }
            }

            // Devolver
            return lestNueva;
        }

        /// <summary>
        /// GETs a stored ticket with the token and parses it into Tickets, the same type
        /// GenerarTicketOL returns. Failures follow the intentos rule and return the empty Tickets.
        /// </summary>
        public Tickets ReimprimirTicket(string url)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);
            Tickets ticketimpresion = new Tickets();
            System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
            timer.Start();
            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oWebRequest.Method = "GET";
                oWebRequest.PreAuthenticate = true;
                oWebRequest.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);

                // Response de los datos
                HttpWebResponse responseWeb = (HttpWebResponse)oWebRequest.GetResponse();
                Stream responseStream = responseWeb.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                string responseJsonTicket = reader.ReadToEnd();
                reader.Close();
                responseStream.Close();
                responseWeb.Close();

                // Convertir el JSON recibido en el ticket a reimprimir.
                ticketimpresion = JsonConvert.DeserializeObject<Tickets>(responseJsonTicket);
                this.oUtils.solicitud = true;
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            // Otros errores
            catch (Exception ex)
            {
                if (this.oUtils.intentos == this.oUtils.MaxIntentos)
                {
                    logs.save(ex.Message, ex.StackTrace, "ReimprimirTicket", this.oUtils);
                }
            }

            // Devolver
            return ticketimpresion;
        }

        /// <summary>
        /// Builds a c&lt;string&gt; from data, serializes it as the JSON body and parses the reply
        /// into EmailModel. Every failure is logged immediately.
        /// </summary>
        public EmailModel PostSendEmail(string url, string data)
        {
            url = url.Replace("https:", this.oUtils.EndPoint);

            EmailModel email = new EmailModel();
            String strContestada = "";

            try
            {
                // Request para obtener los datos
                HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(url);
                oWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
                oWebRequest.Method = "POST";
                oWebRequest.ContentType = "application/json";
                oWebRequest.Accept = "application/json";
                oWebRequest.PreAuthenticate = true;
                oWebRequest.Headers.Add("Authorization", "Bearer " + this.oUtils.oUserControl.token);


                // No ContentLength is set, so HttpWebRequest buffers the written body and sends it
                // when GetResponse runs. The default StreamWriter encoding is UTF-8 without a byte
                // order mark, and disposing the writer closes the request stream before
                // GetResponse is called.
                using (var streamWriter = new StreamWriter(oWebRequest.GetRequestStream()))
                {
                    // The body is the JSON serialization of the c<string> built from data, not
                    // data itself.
                    c<string> clase = new c<string>(data);

                    string jsonData = JsonConvert.SerializeObject(clase);
                    streamWriter.Write(jsonData);
                    streamWriter.Flush();
                }

                // Response de los datos
                HttpWebResponse objResponse = (HttpWebResponse)oWebRequest.GetResponse();
                using (var streamReader = new StreamReader(objResponse.GetResponseStream()))
                {
                    while (!streamReader.EndOfStream)
                        strContestada += streamReader.ReadLine();
                }

                // Convertir el JSON recibido.
                email = JsonConvert.DeserializeObject<EmailModel>(strContestada);
                this.oUtils.solicitud = true;
            }

            catch (JsonException ex)
            {
                logs.save(ex.Message, ex.StackTrace, "JsonException", this.oUtils);
                MessageBox.Show("Ocurrió un error durante la solicitud de datos");
            }
            catch (WebException ex)
            {
                // Closing the error response, when one exists, releases the connection. The method
                // then returns the empty EmailModel.
                ex.Response?.Close();
                logs.save(ex.Message, ex.StackTrace, "WebException", this.oUtils);
            }
            // Otros errores
            catch (Exception ex)
            {
                // Remaining failures, such as a null token, are logged on every call.
                logs.save(ex.Message, ex.StackTrace, "PostSendEmail", this.oUtils);
            }

            // Devolver
            return email;
        }
    }
}
