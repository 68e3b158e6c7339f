
namespace POPsPublicEntities {
}
