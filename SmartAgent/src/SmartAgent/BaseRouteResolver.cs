/*
 * Empty abstract base that route resolvers derive from alongside IRouteResolver.
 */
using SmartAgentCommonCore;

namespace SmartAgent
{
    public abstract class BaseRouteResolver
    {
        protected BaseRouteResolver()
        {

        }
    }
}
