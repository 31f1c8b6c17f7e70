/*
 * User account details: ids, name, email, authority name and id, Cvr and roles. The string
 * properties default to empty, while Roles stays null until set.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.ApiContracts
{

  public class UserAccountDto
  {
    public string UniqueKey { get; set; } = string.Empty;
    public string Id { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string Email { get; set; } = string.Empty;

    public string AuthorityName { get; set; } = string.Empty;

    public int Cvr { get; set; }

    public List<string> Roles { get; set; }

    public int AuthorityId { get; set; }
  }
}
