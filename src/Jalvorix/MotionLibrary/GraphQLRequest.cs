/*
 * Body of a GraphQL POST, serialized by GraphQLClient with camel-case names.
 */
namespace Jalvorix.MotionLibrary
{
    class GraphQLRequest
    {
        public string Query { get; set; }
        public string OperationName { get; set; }
        public object Variables { get; set; }
    }

}
