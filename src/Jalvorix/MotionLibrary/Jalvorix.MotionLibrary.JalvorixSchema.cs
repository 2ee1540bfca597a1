/*
 * Holds GraphQL operation text as static strings, split into read queries and state-changing
 * mutations. Callers send a string as the request document and supply the dollar-prefixed
 * variables it declares separately. Names suffixed with an exclamation mark must be non-null. The
 * private constants hold brace-wrapped field selection blocks and an input-object fragment. These
 * match the selections written out inline in several operations.
 */
namespace Jalvorix.MotionLibrary {
internal static class JalvorixSchema
{ 

    /// <summary>
    /// Read operations; a string's variable list fixes which values the caller must send alongside
    /// it.
    /// </summary>
    internal static class Queries
        {
            /// <summary>
            /// Requires organization id, item id and access token, all non-null; they travel in one
            /// input object, and the response selects only url.
            /// </summary>
            public static string DownloadMotionAsset = @"query DownloadMotionAsset(
                $genesis_organization: ID!
	            $item: ID!
	            $access_token: String!) {
                    downloadMotionAsset(input: {
                        genesis_organization: $genesis_organization,
                        item: $item,
                        access_token: $access_token
                        }) {
                        url
                    }
                }
            ";
        
            /// <summary>
            /// Anonymous query taking only a required id; the field has no selection set, so the
            /// server returns its scalar value directly.
            /// </summary>
            public static string DownloadMotionAsset2 = "query($id: ID!) { downloadMotionAsset( id: $id ) }";
        
            /// <summary>
            /// Team variant needs both team_id and id; arguments are separated by whitespace, which
            /// GraphQL accepts in place of commas.
            /// </summary>
            public static string DownloadMotionAssetTeam = "query($team_id: ID! $id: ID!) { downloadTeamMotionAsset( team_id: $team_id id: $id ) }";
        
            /// <summary>
            /// Same three required variables and input shape as DownloadMotionAsset, but calls
            /// downloadFreeMotionAsset.
            /// </summary>
            public static string DownloadFreeMotionAsset = @"query DownloadFreeMotionAsset(
                $genesis_organization: ID!
	            $item: ID!
	            $access_token: String!) {
                    downloadFreeMotionAsset(input: {
                        genesis_organization: $genesis_organization,
                        item: $item,
                        access_token: $access_token
                        }) {
                        url
                    }
                }
            ";

            /// <summary>
            /// Fetches one organization by required id, selecting the same eleven fields as
            /// organizationFields.
            /// </summary>
            public static string GetOrganization = @"query GetOrganization($id: ID!) {
                    getOrganization(id: $id) {
                        id
                        name
                        website
	                    email
	                    locations
	                    imdb
	                    verified
	                    services
	                    short_description
	                    preferred_partner
	                    short_name
                    } }";

            /// <summary>
            /// Takes no arguments and has no items wrapper, so the fields sit directly on
            /// listOrganizations, unlike the paged form below.
            /// </summary>
            public static string ListOrganizations2 = @"query {
					listOrganizations { 
						id name website email locations imdb verified services short_description preferred_partner short_name
					}}";

            /// <summary>
            /// Paged listing where limit and nextToken are both optional. Results are nested under
            /// items with nextToken beside them, and a caller continues by sending the returned
            /// token back.
            /// </summary>
            public static string ListOrganizations = @"query ListOrganizations($limit: Int, $nextToken: String) {
                    listOrganizations(limit: $limit, nextToken: $nextToken) { items {
                        id
                        name
                        website
	                    email
	                    locations
	                    imdb
	                    verified
	                    services
	                    short_description
	                    preferred_partner
	                    short_name
                    } nextToken } }";
        
            /// <summary>
            /// Takes a nullable list of ids and returns a trimmed per-asset selection matching
            /// orderMotionAssetFields rather than the full motionAssetFields.
            /// </summary>
            public static string GetMotionAssets = @"query GetMotionAssets($ids: [ID]) {
                    getMotionAssets(ids: $ids) {
                        id
	                    title
	                    organization {
                          id
                          name
                        }
	                    fps
	                    price_category {
                          id
                          price_usd
	                      price_eur
                        }
						start_frame
						end_frame
                    } }";

            /// <summary>
            /// Identical variables and selection to GetMotionAssets, only the root field differs,
            /// so both responses share one shape.
            /// </summary>
            public static string TestLambda = @"query TestLambda($ids: [ID]) {
                    testLambda(ids: $ids) {
                        id
	                    title
	                    organization {
                          id
                          name
                        }
	                    fps
	                    price_category {
                          id
                          price_usd
	                      price_eur
                        }
						start_frame
						end_frame
                    } }";

            /// <summary>
            /// Selects the four version parts major, minor, patch and release.
            /// </summary>
            public static string GetPluginVersion = @"query GetPluginVersion {
                    getPluginVersion {
                        major
                        minor
                        patch
                        release
                    }}";
        
            /// <summary>
            /// No variables and no selection set; the balance comes back as a scalar.
            /// </summary>
            public static string GetAccountBalance = "query {getAccountBalance}";
        
            /// <summary>
            /// Same scalar shape as GetAccountBalance, scoped by a required team_id.
            /// </summary>
            public static string GetTeamAccountBalance = @"query($team_id: ID!) {
					getTeamAccountBalance(team_id: $team_id) }";
        
            /// <summary>
            /// Selection matches CartFields, with line items carrying only their USD price.
            /// </summary>
            public static string GetActiveCart = @"query {getActiveCart { cart_id order_id
													item_lines { id title price_category { price_usd } } }}";
        
            /// <summary>
            /// Each entitlement row has item_id and status; the member name is spelled as it
            /// stands.
            /// </summary>
            public static string ListEntitlments = @"query {listItemEntitlements { item_id status }}";
        
            /// <summary>
            /// Team form of ListEntitlments, requiring team_id.
            /// </summary>
            public static string ListTeamEntitlments = @"query($team_id: ID!) {
                    listTeamItemEntitlements(team_id: $team_id) { item_id status }}";
        
            /// <summary>
            /// All three variables are optional. status uses the OrderStatus enum, and nextToken is
            /// typed ID here, while ListOrganizations types it String. Selection matches
            /// OrderFields.
            /// </summary>
            public static string ListOrders = @"query($status: OrderStatus $limit: Int $nextToken: ID) {
                  listOrders(
                    status: $status
                    limit: $limit
                    nextToken: $nextToken
                  ) { items { order_id invoice_no created_at status
                     item_lines {
                        id title organization { id short_name } price_category { price_usd } basic_motions categories sub_categories actor_gender fps
                    } } nextToken }}";
        
            /// <summary>
            /// Same as ListOrders with an added required team_id.
            /// </summary>
            public static string ListTeamOrders = @"query($team_id: ID! $status: OrderStatus $limit: Int $nextToken: ID) {
                  listTeamOrders(
                    team_id: $team_id
                    status: $status
                    limit: $limit
                    nextToken: $nextToken
                  ) { items { order_id invoice_no created_at status
                     item_lines {
                        id title organization { id short_name } price_category { price_usd } basic_motions categories sub_categories actor_gender fps
                    } } nextToken }}";
        }

    /// <summary>
    /// State-changing operations; every cart mutation except CreateCart needs a cart_id.
    /// </summary>
    internal static class Mutations
        {
            /// <summary>
            /// Takes no input and returns only cart_id, which the later cart mutations require.
            /// </summary>
            public static string CreateCart = "mutation {createCart { cart_id }}";

            /// <summary>
            /// Returns the whole updated cart in the CartFields shape, so the caller sees the new
            /// lines without a separate GetActiveCart.
            /// </summary>
            public static string AddCartItem = @"mutation($cart_id: ID! $product_id: ID!) {
              addCartItem(
                cart_id: $cart_id
                product_id: $product_id
              ) { cart_id order_id
													item_lines { id title price_category { price_usd } } }}";
        
            /// <summary>
            /// Team form of AddCartItem; cart_id, product_id and team_id are all required.
            /// </summary>
            public static string AddTeamCartItem = @"mutation($cart_id: ID! $product_id: ID! $team_id: ID!) {
              addTeamCartItem(
                cart_id: $cart_id
                product_id: $product_id
				team_id: $team_id
              ) { cart_id order_id
													item_lines { id title price_category { price_usd } } }}";
        
            /// <summary>
            /// Mirror of AddCartItem with the same variables and the same returned cart shape.
            /// </summary>
            public static string RemoveCartItem = @"mutation($cart_id: ID! $product_id: ID!) {
              removeCartItem(
                cart_id: $cart_id
                product_id: $product_id
              ) { cart_id order_id
													item_lines { id title price_category { price_usd } } }}";
        
            /// <summary>
            /// Needs only cart_id and returns the cart in the CartFields shape.
            /// </summary>
            public static string EmptyCart = @"mutation($cart_id: ID!) {
              emptyCart(
                cart_id: $cart_id
              ) { cart_id order_id
													item_lines { id title price_category { price_usd } } }}";
        
            /// <summary>
            /// Calls checkoutCart and returns the order_id plus the ids of the ordered lines.
            /// </summary>
            public static string CheckoutIndividual = @"mutation($cart_id: ID!) {
                  checkoutCart(
                    cart_id: $cart_id
                  ) { order_id item_lines { id } } }";
        
            /// <summary>
            /// Team checkout needs both team_id and cart_id; the result shape matches
            /// CheckoutIndividual.
            /// </summary>
            public static string CheckoutTeam = @"mutation($team_id: ID! $cart_id: ID!) {
                  checkoutTeamCart(
                    team_id: $team_id
                    cart_id: $cart_id
                  ) { order_id item_lines { id } } }";
        
            /// <summary>
            /// items is a required list whose String elements may be null, and currency takes the
            /// server's Currency enum; the response is just order_id.
            /// </summary>
            public static string CreateOrder = @"mutation CreateOrder(
                $genesis_organization: ID!
	            $items: [String]!
	            $currency: Currency!
	            $access_token: String!) {
                    createOrder(
                    input: {
                        genesis_organization: $genesis_organization,
                        items: $items,
                        currency: $currency,
                        access_token: $access_token
                    }) { 
                            order_id 
                    }
                }
            ";

            /// <summary>
            /// Only type is required; title, order_id and description may be omitted, and the
            /// response returns the new record's id.
            /// </summary>
            public static string CreateUserTicket = @"mutation CreateUserTicket(
                $type: UserTicketType!
	            $title: String
	            $order_id: ID
	            $description: String) {
                    createUserTicket(
                    input: {
                        type: $type,
                        title: $title,
                        order_id: $order_id,
                        description: $description
                    }) { 
                        id
                    }
                }
            ";
        }

    /// <summary>
    /// Full motion asset selection, wrapped in braces so it can follow a field name directly.
    /// </summary>
    private const string motionAssetFields = @"{
                        id
	                    basic_motions
	                    categories
	                    emotions
	                    terrains
	                    title
	                    description
	                    organization {
                          id
                          name
                        }
	                    duration_seconds
	                    frame_count
	                    fps
	                    is_looping
	                    loop_frame_start
	                    loop_frame_end
	                    start_frame
	                    end_frame
	                    price_category {
                          id
                          price_usd
	                      price_eur
                        }
	                    updated_at
                        actor_gender
                    }";
    /// <summary>
    /// Reduced asset selection matching the one GetMotionAssets and TestLambda write inline.
    /// </summary>
    private const string orderMotionAssetFields = @"{
                        id
	                    title
	                    organization {
                          id
                          name
                        }
	                    fps
	                    price_category {
                          id
                          price_usd
	                      price_eur
                        }
						start_frame
						end_frame
                    }";
    /// <summary>
    /// Same eleven organization fields as GetOrganization and ListOrganizations.
    /// </summary>
    private const string organizationFields = @"{
                        id
                        name
                        website
	                    email
	                    locations
	                    imdb
	                    verified
	                    services
	                    short_description
	                    preferred_partner
	                    short_name
                    }";
    
    /// <summary>
    /// Input-object text that uses three dollar variables, so any operation embedding it must
    /// declare all three.
    /// </summary>
    private const string DownloadMotionAssetInput = @"input: {
                        genesis_organization: $genesis_organization,
                        item: $item,
                        access_token: $access_token
                        }";
    
    /// <summary>
    /// Cart selection matching the one returned by the cart queries and mutations.
    /// </summary>
    private const string CartFields = @"{ cart_id order_id
													item_lines { id title price_category { price_usd } } }";
    
    /// <summary>
    /// Order page selection, including nextToken beside items for paging.
    /// </summary>
    private const string OrderFields = @"{ items { order_id invoice_no created_at status
                     item_lines {
                        id title organization { id short_name } price_category { price_usd } basic_motions categories sub_categories actor_gender fps
                    } } nextToken }";

}

}
