/*
 * Base client whose request method always throws; a subclass can override it to return a reply.
 */
using System;

public class NetworkClient
{
    public virtual string SendServerRequest(string request) {
        throw new Exception("Server unavailable");
    }
}
