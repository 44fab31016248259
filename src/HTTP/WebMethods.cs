/*
 * HTTP verbs; each member's name is sent verbatim as the request method.
 */
namespace CalveNex.Tools.Transport.HTTP
{
  using System;

  [Serializable]
  public enum WebMethods
  {
    OPTIONS,
    GET,
    HEAD,
    POST,
    PUT,
    DELETE,
    TRACE,
    CONNECT
  }
}
