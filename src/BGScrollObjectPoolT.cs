/*
 * Pool type for background scroll objects; it adds nothing to ObjectPool.
 */
namespace SolreTec.Tower {
	public class BGScrollObjectPoolT : ObjectPool<BGScrollObjectT> {
	}
}
