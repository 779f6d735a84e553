/*
 * AutoMapper profile whose constructor registers no mappings.
 */
using AutoMapper;
namespace HealthyPlusChat.Middlewares
{
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
        }
    }
}
